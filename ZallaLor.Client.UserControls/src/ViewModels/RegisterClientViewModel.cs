/*
 * A Caliburn.Micro screen collects a registration name and description, then signs in and sends a
 * registration request, storing the receipt number that comes back. When the view loads, it sets
 * its title, fills the description with the machine name and shows B2CHelpers status messages as
 * busy text. Register sets IsBusy, which turns off CanRegister, and then runs sign-in,
 * registration, storage of the code and the result display before it closes. Errors are logged and
 * shown to the user. Cancel asks for confirmation only while a registration is running, then
 * cancels the shared token source and closes.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Caliburn.Micro;
using NLog;
using ZallaLor.Client.Common;
using ZallaLor.Client.Networking;
using ZallaLor.Client.Networking.Interfaces;
using ZallaLor.Client.UserControls.Interfaces;

namespace ZallaLor.Client.UserControls.ViewModels
{
    public class RegisterClientViewModel : Screen, IRegisterClient
    {
        private static readonly Logger Logger = NLog.LogManager.GetCurrentClassLogger();

        private bool _isBusy;
        private string _busyContent;
        private string _registrationName;
        private string _description;
        /// <summary>
        /// One token source serves the whole life of the screen, and once cancelled it stays
        /// cancelled. Its token goes only to CreateRegistration, because SignIn receives no token.
        /// </summary>
        private readonly CancellationTokenSource _cancellationTokenSource = new CancellationTokenSource();

        #region View Events

        protected override void OnViewLoaded(object view)
        {
            DisplayName = SharedLocalization.Registration;
            // The user can overwrite this default through the bound Description property.
            Description = Environment.MachineName;

            // Each progress message from B2CHelpers replaces the busy text, so the user sees every
            // stage while Register awaits.
            B2CHelpers.StatusUpdate += B2CHelpersOnStatusUpdate;
        }

        private void B2CHelpersOnStatusUpdate(object sender, string message)
        {
            BusyContent = message;
        }

        #endregion

        #region Actions

        public void Cancel()
        {
            if (IsBusy)
            {
                SafeExecuter.ShowQuestion(
                    SharedLocalization.Registration,
                    SharedLocalization.RegistrationInProgressCancelRequest,
                    () =>
                    {
                        // The token is cancelled before closing so that a pending
                        // CreateRegistration call sees the cancellation.
                        _cancellationTokenSource.Cancel();
                        TryClose();
                    },
                    null,
                    SafeExecuter.QuestionOptions,
                    SharedLocalization.Yes,
                    SharedLocalization.No);
            }
            else
            {
                TryClose();
            }
        }

        /// <summary>
        /// Every exception is caught inside this method because an async void method returns no
        /// task that a caller could observe.
        /// </summary>
        public async void Register()
        {
            BusyContent = SharedLocalization.Registering;
            // Setting IsBusy also raises CanRegister, which turns the Register action off so a
            // second click cannot start another request while this one awaits.
            IsBusy = true;

            try
            {
                await B2CHelpers.SignIn();

                //Send registration request
                var receiptNumber = await B2CHelpers.CreateRegistration(
                    RegistrationName,
                    Description,
                    ConfigurationManager.VersionDesc,
                    _cancellationTokenSource.Token);

                BusyContent = SharedLocalization.Registering;
                // The receipt number is saved as the client registration code before the results
                // are shown.
                RegistryHelpers.SetClientRegistrationCode(receiptNumber);
                B2CHelpers.ShowRegistrationResults(receiptNumber);

                IsBusy = false;

                TryClose(true);
                TryClose();
            }
            catch (Exception ex)
            {
                IsBusy = false;
                // GetBaseException reports the innermost exception rather than any wrapper around
                // it.
                Logger.Error(ex.GetBaseException());
                SafeExecuter.ShowMessageBox(SharedLocalization.Registration, ex.GetBaseException(), null, null);
            }
            finally
            {
                // Both the try and the catch paths have already cleared IsBusy, so this reset acts
                // only if the flag is still set.
                if (_isBusy)
                {
                    IsBusy = false;
                }
            }
        }

        #endregion

        #region Properties

        public System.Windows.Controls.Image Icon
        {
            get
            {
                // Any failure while building the image returns null, so the view gets no icon
                // instead of an exception. Each read creates a new Image.
                try
                {
                    BitmapImage bi3 = new BitmapImage(new Uri("/ZallaLor.Client.UserControls;" + "component/Images/Registration.png", UriKind.Absolute));

                    var image = new Image();
                    image.Source = bi3;
                    return image;
                }
                catch
                {
                    return null;
                }
            }
        }

        public bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                // Returning early when the value is unchanged avoids raising both notifications
                // again.
                if (_isBusy == value)
                {
                    return;
                }

                _isBusy = value;
                NotifyOfPropertyChange(() => IsBusy);
                // Caliburn.Micro's Can-prefix convention links CanRegister to the Register action,
                // so that guard must be re-evaluated whenever busy state changes.
                NotifyOfPropertyChange(() => CanRegister);
            }
        }

        public string BusyContent
        {
            get { return _busyContent; }
            set
            {
                _busyContent = value;
                NotifyOfPropertyChange(() => BusyContent);
            }
        }

        public string RegistrationName
        {
            get { return _registrationName; }
            set
            {
                _registrationName = value;
                NotifyOfPropertyChange(() => RegistrationName);
                // The name is part of the CanRegister guard, so every edit re-evaluates whether
                // Register is available.
                NotifyOfPropertyChange(() => CanRegister);
            }
        }

        public string Description
        {
            get { return _description; }
            set
            {
                _description = value;
                NotifyOfPropertyChange(() => Description);
            }
        }

        public bool CanRegister
        {
            // For example, an empty name gives false, the name "A" while busy gives false, and "A"
            // while idle gives true. A name of only spaces passes this check.
            get { return !IsBusy && !string.IsNullOrEmpty(RegistrationName); }
        }

        /// <summary>
        /// These captions and watermarks pass localized strings straight through for binding and
        /// raise no change notifications.
        /// </summary>
        public string RegisterCaption
        {
            get { return SharedLocalization.Register; }
        }

        public string CancelCaption
        {
            get { return SharedLocalization.Cancel; }
        }

        public string RegistrationHelp
        {
            get { return SharedLocalization.RegistrationHelp; }
        }

        public string NameCaption
        {
            get { return SharedLocalization.Name; }
        }

        public string DescriptionCaption
        {
            get { return SharedLocalization.Description; }
        }

        public string NameWatermark
        {
            get { return SharedLocalization.AsShownOnTheInvoice; }
        }

        public string DescriptionWatermark
        {
            get { return SharedLocalization.OperatingSystemVersion; }
        }

        #endregion
    }
}
