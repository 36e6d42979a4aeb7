using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Caliburn.Micro;
using ZallaLor.Client.Desktop.Events;
using ZallaLor.Client.Desktop.Interfaces;
using ZallaLor.Client.Ui.Common.ViewModels;
using ZallaLor.Client.UserControls.Events;
using ZallaLor.Client.UserControls.Interfaces;
using UserControlsResources = ZallaLor.Client.UserControls.Properties.Resources;

namespace ZallaLor.Client.Desktop.ViewModels
{
    public class SettingsViewModel : Screen, ISettingsScreen
    {
        private readonly IEventAggregator _eventAggregator;
        
        public SettingsViewModel() { }

        public SettingsViewModel(IEventAggregator eventAggregator)
        {
            _eventAggregator = eventAggregator;
            goToMainCommand = new RelayCommand(GoToMainExecute);
        }
        //This function is called when the view is loaded 
        protected override void OnViewLoaded(object view)
        {
            InitializeViews();

            if (App._Splash != null)
            {
                App._Splash.Close();
                App._Splash = null;
            }
        }

        public SolidColorBrush ThemeColor
        {
            get
            {
                var resources = Application.Current.Resources;
                var bri = (SolidColorBrush)resources["ThemeColor"];
                return bri;
            }
        }

        private void InitializeViews()
        {
            switch (ZallaLor.Client.Desktop.Models.AppVariables.Manager.PackType)
            {
                case ZallaLor.Client.Common.CapturePackType.Standalone:
                    InitializeViews_Standard();
                    break;
                case ZallaLor.Client.Common.CapturePackType.Desktop:
                case ZallaLor.Client.Common.CapturePackType.DesktopClient:
                    InitializeViews_Desktop();
                    break;
                case ZallaLor.Client.Common.CapturePackType.Cloud:
                    InitializeViews_Cloud();
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        private void InitializeViews_Desktop()
        {
            TabOneScreen = IoC.Get<IInputSettingsScreen>();
            TabOneHeader = Properties.Resources.CameraCaption;

            TabTwoScreen = IoC.Get<IOutputSettingsScreen>();
            TabTwoHeader = UserControlsResources.OutputCaption;

            TabThreeScreen = IoC.Get<IQualetoTemplatesSettingsScreen>();
            TabThreeHeader = UserControlsResources.Qualeto_Templates;

            TabFourScreen = IoC.Get<IProfilesSettingsScreen>();
            TabFourHeader = UserControlsResources.ManageProfiles;

            TabFiveScreen = IoC.Get<IInfoScreen>();
            TabFiveHeader = UserControlsResources.Caption_Info;
        }

        private void InitializeViews_Standard()
        {
            TabOneScreen = IoC.Get<IInputSettingsScreen>();
            TabOneHeader = Properties.Resources.CameraCaption;

            TabTwoScreen = IoC.Get<IOutputSettingsScreen>();
            TabTwoHeader = UserControlsResources.OutputCaption;

            TabThreeScreen = IoC.Get<IQualetoTemplatesSettingsScreen>();
            TabThreeHeader = UserControlsResources.Qualeto_Templates;

            TabFourScreen = IoC.Get<IProfilesSettingsScreen>();
            TabFourHeader = UserControlsResources.ManageProfiles;

            TabFiveScreen = IoC.Get<IInfoScreen>();
            TabFiveHeader = UserControlsResources.Caption_Info;
        }

        private void InitializeViews_Cloud()
        {
        }

        private readonly ICommand goToMainCommand;
        private void GoToMainExecute(object obj)
        {
            //Validate Camera settings
            var canClose = true;
            var oneScreen = TabOneScreen;
            if (oneScreen != null)
                oneScreen.CanClose(can => canClose = can);

            var twoScreen = TabTwoScreen;
            if (twoScreen != null)
                twoScreen.CanClose(can => canClose &= can);

            var threeScreen = TabThreeScreen;
            if (threeScreen != null)
                threeScreen.CanClose(can => canClose &= can);

            var fourScreen = TabFourScreen;
            if (fourScreen != null)
                fourScreen.CanClose(can => canClose &= can);

            var fiveScreen = TabFiveScreen;
            if (fiveScreen != null)
                fiveScreen.CanClose(can => canClose &= can);

            var hotFoldersScreen = HotFoldersScreen;
            if (hotFoldersScreen != null)
                hotFoldersScreen.CanClose(can => canClose &= can);

            if(!canClose)
                return;

            //Go to main view
            _eventAggregator.Publish(new NavigateEvent(NavigateEvent.Screen.Main));
            _eventAggregator.Publish(new RequestCloseSettings());
        }

        public ICommand GoToMainCommand
        {
            get { return goToMainCommand; }
        }

        #region Properties

        private string _tabOneHeader;

        public string TabOneHeader
        {
            get
            {
                return _tabOneHeader;
            }
            private set
            {
                _tabOneHeader = value;
                NotifyOfPropertyChange(() => TabOneHeader);
            }
        }

        private IScreen _tabOneScreen;

        public IScreen TabOneScreen
        {
            get
            {
                return _tabOneScreen;
            }
            set
            {
                _tabOneScreen = value;
                NotifyOfPropertyChange(() => TabOneScreen);
            }
        }
        
        private string _tabTwoHeader;

        public string TabTwoHeader
        {
            get
            {
                return _tabTwoHeader;
            }
            private set
            {
                _tabTwoHeader = value;
                NotifyOfPropertyChange(() => TabTwoHeader);
            }
        }

        private IScreen _tabTwoScreen;

        public IScreen TabTwoScreen
        {
            get
            {
                return _tabTwoScreen;
            }
            set
            {
                _tabTwoScreen = value;
                NotifyOfPropertyChange(() => TabTwoScreen);
            }
        }

        private string _tabThreeHeader;

        public string TabThreeHeader
        {
            get
            {
                return _tabThreeHeader;
            }
            private set
            {
                _tabThreeHeader = value;
                NotifyOfPropertyChange(() => TabThreeHeader);
            }
        }

        private IScreen _tabThreeScreen;

        public IScreen TabThreeScreen
        {
            get
            {
                return _tabThreeScreen;
            }
            set
            {
                _tabThreeScreen = value;
                NotifyOfPropertyChange(() => TabThreeScreen);
            }
        }

        private string _tabFourHeader;

        public string TabFourHeader
        {
            get
            {
                return _tabFourHeader;
            }
            private set
            {
                _tabFourHeader = value;
                NotifyOfPropertyChange(() => TabFourHeader);
            }
        }

        private IScreen _tabFourScreen;

        public IScreen TabFourScreen
        {
            get
            {
                return _tabFourScreen;
            }
            set
            {
                _tabFourScreen = value;
                NotifyOfPropertyChange(() => TabFourScreen);
            }
        }

        private string _tabFiveHeader;

        public string TabFiveHeader
        {
            get
            {
                return _tabFiveHeader;
            }
            private set
            {
                _tabFiveHeader = value;
                NotifyOfPropertyChange(() => TabFiveHeader);
            }
        }

        private IScreen _tabFiveScreen;

        public IScreen TabFiveScreen
        {
            get
            {
                return _tabFiveScreen;
            }
            set
            {
                _tabFiveScreen = value;
                NotifyOfPropertyChange(() => TabFiveScreen);
            }
        }

        private IScreen _hotFoldersScreen;

        public IScreen HotFoldersScreen
        {
            get
            {
                return _hotFoldersScreen;
            }
            set
            {
                _hotFoldersScreen = value;
                NotifyOfPropertyChange(() => HotFoldersScreen);
            }
        }

        public string ConfigureReturnTooltip
        {
            get { return Properties.Resources.ConfigureReturnTooltip; }
        }

        public string BackToActionsCaption
        {
            get { return Properties.Resources.BackToActionsCaption; }
        }

        #endregion
    }
}
