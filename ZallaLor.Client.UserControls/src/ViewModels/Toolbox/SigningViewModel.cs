/*
 * Caliburn screen hosting the signing dialog. When built with an event aggregator, it subscribes
 * itself and publishes a SignatureAddedEvent each time SignaturesChanged is called. On view load
 * it gives the host window a resize grip and sets its title from resources. The caption properties
 * return localised button texts.
 */
using System;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Caliburn.Micro;
using ZallaLor.Client.UserControls.Interfaces;
using Telerik.Windows.Controls;
using ZallaLor.Client.UserControls.Properties;
using ZallaLor.Client.UserControls.Events;

namespace ZallaLor.Client.UserControls.ViewModels.Toolbox
{
    public class SigningViewModel : Screen, ISigningScreen
    {
        #region Private members

        private IEventAggregator _eventAggregator;

        #endregion

        #region Constructors

        public SigningViewModel()
        {
        }

        /// <summary>
        /// The aggregator given here is what SignaturesChanged publishes through; the parameterless
        /// constructor leaves it unset.
        /// </summary>
        public SigningViewModel(IEventAggregator eventAggregator)
        {
            _eventAggregator = eventAggregator;
            _eventAggregator.Subscribe(this);
        }

        #endregion

        protected override void OnViewLoaded(object view)
        {
            // Only a Window found above the view gets the grip; the cast gives null for a view
            // that is not a ContentControl.
            var parent = (view as ContentControl).ParentOfType<System.Windows.Window>();
            if (parent != null)
                parent.ResizeMode = System.Windows.ResizeMode.CanResizeWithGrip;

            DisplayName = Resources.Toolbox_Sign;
        }

        /// <summary>
        /// A new Image element is created on each read; a load exception is caught and null is
        /// returned.
        /// </summary>
        public Image Icon
        {
            get
            {
                try
                {
                    var image = new BitmapImage(new Uri(@"pack://application:,,,/ZallaLor.Client.UserControls;Component/Resources/Images/Tools/Sign_16.png", UriKind.Absolute));
                    var result = new Image();
                    result.Source = image;

                    return result;
                }
                catch (Exception)
                {
                    return null;
                }
            }
        }

        #region Methods, commands, eventhandlers

        /// <summary>
        /// async void, so the caller does not wait for the publish and gets no task back. The event
        /// carries no data, so listeners must read the signatures themselves.
        /// </summary>
        public async void SignaturesChanged()
        {
            await _eventAggregator.PublishOnUIThreadAsync(new SignatureAddedEvent());
        }
        #endregion

        public string ApplyCaption => Resources.SigningScreen_Apply;
        public string CancelCaption => Resources.SigningScreen_Cancel;
        public string ClearCaption => Resources.SigningScreen_Clear;
        public string ImportCaption => Resources.SigningScreen_Import;
    }
}
