using System;
using System.Linq;
using System.Security.Cryptography;
using System.Windows.Controls;
using Caliburn.Micro;
using NLog;
using ZallaLor.Client.Common;
using ZallaLor.Client.UserControls.Events;
using ZallaLor.Client.UserControls.Properties;

namespace ZallaLor.Client.UserControls.ViewModels
{
    /// <summary>
    /// Base class for Settings view models.
    /// </summary>
    public abstract class SettingsViewModelBase : Screen
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// While set, UpdateTitle does nothing, so loading the settings into properties does not
        /// count as editing them.
        /// </summary>
        private bool _initialising; // Indicates that the view model properties are being initialised
        /// <summary>
        /// Until loading has succeeded once, CanClose skips saving so default property values
        /// cannot overwrite the stored settings.
        /// </summary>
        private bool _wasInitialised; // Indicates that the settings were successfully initialized at least once

        protected readonly IEventAggregator EventAggregator;
        protected readonly MD5 Md5;
        protected byte[] Hash;
        protected UserControl View;
        /// <summary>
        /// Implemented by derived classes to return an MD5 hash of the current view model
        /// property values.
        /// </summary>
        /// <returns>An array of bytes containing an MD5 hash.</returns>
        protected abstract byte[] GetSettingsHash();

        /// <summary>
        /// Implemented by derived classes so that save the data to the underying settings class.
        /// </summary>
        protected abstract void Save();

        /// <summary>
        /// Implemented by derived classes so that they can set-up the view model with the underlying settings data.
        /// </summary>
        protected abstract void Initialise();

        /// <summary>
        /// Gets or sets the capture pack type of the build.
        /// </summary>
        public CapturePackType CapturePackType { get; set; }

        /// <summary>
        /// Default constructor.
        /// </summary>
        protected SettingsViewModelBase() : this(null)
        {
        }

        /// <summary>
        /// Required C'stor
        /// </summary>
        protected SettingsViewModelBase(IEventAggregator eventAggregator)
        {
            EventAggregator = eventAggregator;
            // One hasher per view model, used by derived classes to hash their current property
            // values.
            Md5 = new MD5CryptoServiceProvider();

            CapturePackType = BuildSystem.CapturePackType;
        }

        protected override void OnViewLoaded(object view)
        {
            View = view as UserControl;

            _initialising = true;
            try
            {
                Initialise(); // Derived class is expected to set the UI widgets with values from the underlying settings class here
                // The hash is taken right after loading and becomes the reference that later edits
                // are compared with.
                Hash = GetSettingsHash();
                _wasInitialised = true;
            }
            catch (System.Exception e)
            {
                // A failed load is only logged; the view stays open but closing it will not save.
                Logger.Error(e.ToString());
            }
            finally
            {
                _initialising = false;
            }
        }

        public override void CanClose(Action<bool> callback)
        {
            try
            {
                if (_wasInitialised)
                {
                    Save();

                    // After a save the current values are the new reference, so the title loses
                    // its unsaved-changes mark.
                    Hash = GetSettingsHash();

                    UpdateTitle();
                }

                callback(true);
            }
            catch (System.Exception e)
            {
                Logger.Error(e.ToString());
                Tools.ShowMessageBox(Resources.SaveSettingsError, e.ToString());
                // When saving fails the screen stays open so the edits are not lost.
                callback(false);
            }
        }

        protected void UpdateTitle()
        {
            if (_initialising)
                return;

            // No reference hash exists before the first successful load, so there is nothing to
            // compare yet.
            if (Hash == null)
                return;

            // True in the published message means the current values differ from the last loaded
            // or saved ones.
            EventAggregator?.PublishOnCurrentThread(new UpdateManageSettingsDialogTitle(!Hash.SequenceEqual(GetSettingsHash())));
        }
    }
}
