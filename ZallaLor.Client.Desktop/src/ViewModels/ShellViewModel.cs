using System;
using System.Windows;
using System.Windows.Controls;
using Caliburn.Micro;
using ZallaLor.Client.Desktop.Events;
using ZallaLor.Client.Desktop.Interfaces;
using ZallaLor.Client.Desktop.Properties;
using ZallaLor.Client.Networking.Interfaces;
using ZallaLor.Client.UserControls.Events;
using ZallaLor.Client.UserControls.Helpers;
using ZallaLor.Client.UserControls.Interfaces;
using ZallaLor.Client.Settings.Interfaces;
using ZallaLor.Client.Common;
using ZallaLor.Client.Desktop.Models;
using System.Security.Principal;

namespace ZallaLor.Client.Desktop.ViewModels
{
    public class ShellViewModel : Conductor<IScreen>, IHandle<NavigateEvent>, IHandle<UiStatusEvent>, IHandle<RequestShutDownEvent>, IHandle<GuiAccessEvent>, IShell
    {
        #region Properties
        private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();

        private readonly IEventAggregator _eventAggregator;
        private readonly IFileRepository _fileRepository;
        private readonly IWebService _webService;
        private readonly IInputSettings _inputSettings;

        private readonly IpcServer _ipcServer;

        private readonly bool _isDesktop;

        private bool _goToConfigure;
        private FileSource _fileSource;
        private bool _readMetadata;
        private string _pathOrFileName;
        private bool _modified;
        #endregion

        #region Constructors

        public ShellViewModel(){}

        public ShellViewModel(IEventAggregator eventAggregator,
            IFileRepository fileRepository,
            IInputSettings inputSettings)
            : this(eventAggregator, fileRepository, null, inputSettings)
        {
        }

        public ShellViewModel(IEventAggregator eventAggregator,
            IFileRepository fileRepository, 
            IWebService webService,
            IInputSettings inputSettings)
        {
            if (!IsFirstInstance())
            {
                App.Exitapp();
            }

            _eventAggregator = eventAggregator;
            _fileRepository = fileRepository;
            _inputSettings = inputSettings;

            if (webService != null)
            {
                _webService = webService;
                _webService.ClientConnected += WebServiceOnClientConnected;
            }

            _isDesktop = AppVariables.Manager.PackType == CapturePackType.DesktopClient ||
                         AppVariables.Manager.PackType == CapturePackType.Desktop;

            //Read command line params
            if (ReadCommandLine())
            {
                _ipcServer = new IpcServer(_fileRepository, inputSettings);
                _ipcServer.ListenForConnection();
            }
            else
            {
                //If another instance of Qualeto's running,
                //and we had accepted command line params, then pass them over to running instance
                //and terminate current instance
                SendFileNameToRunningInstance(_pathOrFileName, _fileSource, _readMetadata);
                App.Exitapp();
            }

            _eventAggregator.Subscribe(this);

        }
           

        #endregion

        #region Methods

        private void WebServiceOnClientConnected(object sender)
        {
            SetTitle();            
        }

        private static bool IsFirstInstance()
        {
            try
            {
                if (WindowsIdentity.GetCurrent().IsSystem)
                    return true;
            }
            catch (Exception exc)
            {
                Logger.Error(exc.FullMessage());
                DialogHelper.Alert(Properties.Resources.Error, exc.FullMessage());
                throw;
            }

            return FirstInstance.IsFirst;
        }

        private bool ReadCommandLine()
        {
            //Read commands from command line
            //In command line we can pass:
            //-c           - go to configure
            //-o [file]    - the image file to open on start
            //-i [file or folder full path] - the image file(or all files from folder) to import on start
            //-s           - scan form source (only for desktops)
            //-s2          - scan form flatbed (only for desktops)
            var args = Environment.GetCommandLineArgs();

            if (args.Length == 0)
            {
                MessageBox.Show($@"{Resources.Error}. {Resources.InvalidCommandLine}", Resources.Error,
                    MessageBoxButton.OK, MessageBoxImage.Error);
                return true;
            }

            return ReadCommandLine(args);
        }

        /// <summary>
        /// Reads the arguments (the executable's path first) into the start-up actions. True when this is the first
        /// instance, which serves the pipe; false when the file goes to the running one.
        /// </summary>
        internal bool ReadCommandLine(string[] args)
        {
            _goToConfigure = false;
            _fileSource = FileSource.None;
            _readMetadata = false;
            var nextIsOpen = false;

            foreach (var s in args)
            {
                if (nextIsOpen)
                {
                    _pathOrFileName = s;
                    nextIsOpen = false;
                    continue;
                }

                var cmd = s.ToLower();
                if (cmd == "-c")
                {
                    _goToConfigure = true;
                    continue;
                }
                if (cmd == "-o")
                {
                    nextIsOpen = true;
                    continue;
                }
                if (cmd == "-i")
                {
                    _readMetadata = true;
                    _fileSource = FileSource.Open;
                    nextIsOpen = true;
                    continue;
                }
                if (cmd == "-s")
                {
                    _fileSource = FileSource.Scan;
                    continue;
                }
                if (cmd == "-s2")
                {
                    _fileSource = FileSource.ScanFlatbed;
                    continue;
                }
            }



            return IsFirstInstance();
        }

        private static void SendFileNameToRunningInstance(string fileName, FileSource fileSource, bool readMetadata)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(fileName))
                    return;

                IpcClient.SendFileName(fileName, fileSource, readMetadata);
            }
            catch (Exception exc)
            {
                Logger.Error(exc.FullMessage());
                DialogHelper.Alert(Resources.Error, exc.FullMessage());
            }
        }
        #endregion

        #region Caliburn members
        //This function is called when the view is loaded 
        protected override void OnViewLoaded(object view)
        {
            var window = Telerik.Windows.Controls.ParentOfTypeExtensions.ParentOfType<Window>(view as ContentControl);
            if (window != null)
            {
                window.IsEnabled = false;
            }

            SetTitle();

            Globals.IsProcessing = false;

            ActivateItem(IoC.Get<IMainScreen>());

            if (!IoC.Get<IInputSettings>().InputMethodIsCamera)
                _eventAggregator.Publish(new RequestRegisterHotKey(true));

            if (!string.IsNullOrWhiteSpace(_pathOrFileName))
            {
                IpcServer.SendDocuments(_fileRepository, _pathOrFileName, _readMetadata, _fileSource, _inputSettings);
            }
            if (_goToConfigure)
                _eventAggregator.Publish(new NavigateEvent(NavigateEvent.Screen.Settings));
        }

        protected override void OnDeactivate(bool close)
        {
            _eventAggregator.Unsubscribe(this);
            try
            {
                App._ImageEditor?.CallCancelCurrentFunctionFromOutside();
            }
            catch { }
            
            base.OnDeactivate(close);
        }

        public override async void CanClose(Action<bool> callback)
        {
            var reason = new WindowClosedEvent();
            await _eventAggregator.PublishOnUIThreadAsync(reason);
            var closedSuccessfully = reason.CanClose;
            if (!closedSuccessfully)
            {
                DialogHelper.Alert(DisplayName, string.IsNullOrWhiteSpace(reason.Message)
                    ? Properties.Resources.CannotClose
                    : string.Format(Properties.Resources.CannotCloseWithMessage, reason.Message));
            }
            callback(closedSuccessfully);
        }
        #endregion

        #region Event Handlers

        public void Handle(NavigateEvent message)
        {
            switch (message.To)
            {
                case NavigateEvent.Screen.Main:
                    ActivateItem(IoC.Get<IMainScreen>());
                    break;
                case NavigateEvent.Screen.Settings:
                    ActivateItem(IoC.Get<ISettingsScreen>());
                    break;
            }
        }

        public void Handle(UiStatusEvent message)
        {
            _modified = message.Modified;
            SetTitle();
        }

        private void SetTitle()
        {
            //Set Version in title y header
            DisplayName = _modified ? "*" : "";
            if (_isDesktop)
            {
                DisplayName += " - " + VersionHelper.AssemblyVersion();
                return;
            }
            DisplayName += (_webService != null && _webService.IsFormConnected) ? " - " + VersionHelper.AssemblyVersion() : " - ";
        }

        public Image Icon
        {
            get
            {
                return "qualeto2.png".LoadImage();
            }
        }

        public void Handle(RequestShutDownEvent message)
        {
            Application.Current.Shutdown();
        }

        // A scan locks the window while it runs; the workspace unlocks it once its start has ended.
        public void Handle(GuiAccessEvent message)
        {
            if (GetView() is Window window)
            {
                window.IsEnabled = !message.IsLocked;
            }
        }

        #endregion
    }
}
