/*
 * The view model behind the main desktop window. It turns toolbar actions into ToolbarButtonEvent
 * and navigation messages on the Caliburn event aggregator, and keeps button states in step with
 * the busy, scan, document and composition messages that come back through the same aggregator.
 * The constructor subscribes to the aggregator, resolves the main screen and status bar, builds
 * the commands, selects the first profile and lists the cameras. IsBusy, IsCompositionBusy,
 * ShowBusy and IsPro are shared inputs to the Can* guard properties, so their setters raise change
 * notifications for each guard that reads them. The composition toolbox flags are copied from one
 * message and announced together afterwards.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Autofac.Core;
using Caliburn.Micro;
using NLog;
using ZallaLor.Client.Desktop.Events;
using ZallaLor.Client.Desktop.Interfaces;
using ZallaLor.Client.Desktop.Properties;
using ZallaLor.Client.Networking.Interfaces;
using ZallaLor.Client.Settings;
using ZallaLor.Client.Settings.Interfaces;
using ZallaLor.Client.UserControls.Events;
using ZallaLor.Client.UserControls.Helpers;
using ZallaLor.Client.UserControls.Interfaces;
using Telerik.Windows.MediaFoundation;

namespace ZallaLor.Client.Desktop.ViewModels
{
    // ReSharper disable once ClassNeverInstantiated.Global
    public class MainViewModel : Screen, IMainScreen,
        IHandle<ScanStateChangedEvent>,
        IHandle<IsBusyEvent>,
        IHandle<SetShowBusyEvent>,
        IHandle<DocumentsChangedEvent>,
        IHandle<CompositionBusyStateChangedEvent>,
        IHandle<UiStatusEvent>,
        IHandle<TwainProfileChanged>,
        IHandle<UpdateCompositionToolboxEvent>
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Used both to publish toolbar requests and, after Subscribe in the constructor, to
        /// deliver the IHandle messages to the Handle methods below. It is set only by the
        /// four-argument constructor.
        /// </summary>
        private readonly IEventAggregator _eventAggregator;
        /// <summary>
        /// Optional. When it is null, no ClientConnected handler is attached and IsPro is set only
        /// by OnViewLoaded.
        /// </summary>
        private readonly IWebService _webService;
        /// <summary>
        /// Read for HideOpenButton once at construction and again on each UiStatusEvent.
        /// </summary>
        private readonly IOutputSettings _outputSettings;
        /// <summary>
        /// Supplies QualetoProfiles and holds the shared selected profile.
        /// </summary>
        private readonly IProfilesSettings _profileSettings;

        #region Constructors

        /// <summary>
        /// Leaves every dependency, command and collection unset. The handlers and commands below
        /// rely on the full constructor having run.
        /// </summary>
        public MainViewModel()
        {

        }

        /// <summary>
        /// Forwards a null web service, so IsPro is driven by OnViewLoaded alone.
        /// </summary>
        public MainViewModel(IEventAggregator eventAggregator,
            IOutputSettings outputSettings,
            IProfilesSettings profilesSettings)
            : this(eventAggregator, null, outputSettings, profilesSettings)
        { }

        public MainViewModel(IEventAggregator eventAggregator,
            IWebService webService,
            IOutputSettings outputSettings,
            IProfilesSettings profilesSettings)
        {
            // Only DependencyResolutionException is caught. It is logged and shown to the user,
            // and the object keeps whichever fields were assigned before the failure.
            try
            {
                _eventAggregator = eventAggregator;
                // Subscribing here is what routes every IHandle message to this instance. Without
                // it none of the Handle methods run, and the busy and scan states never change.
                _eventAggregator.Subscribe(this);

                _outputSettings = outputSettings;
                _profileSettings = profilesSettings;

                // ReSharper disable once UseNullPropagation
                if (webService != null)
                {
                    _webService = webService;

                    _webService.ClientConnected += WebServiceOnClientConnected;
                }

                // Both screens come from the IoC container. A resolution failure here ends up in
                // the catch below, and the remaining steps are skipped.
                this.MainScreen = IoC.Get<IDesktopClientMainScreen>();
                this.StatusBar = IoC.Get<IStatusbarScreen>();

                // Only a starting value. Handle(UiStatusEvent) reads the setting again later.
                this.HideOpenDocumentButton = _outputSettings.HideOpenButton;

                // The commands let the view pass a command parameter, which arrives as the object
                // argument of ScanDocument and SwitchProfile.
                _scanCommand = new Telerik.Windows.Controls.DelegateCommand(ScanDocument);
                this._switchProfileCommand = new Telerik.Windows.Controls.DelegateCommand(SwitchProfile);

                // Makes the first profile the selected one in the shared settings, then mirrors it
                // into SelectedProfile, whose setter also fills SelectedProfileName. The list must
                // hold at least one profile. On an empty list the indexer throws
                // ArgumentOutOfRangeException, which the catch below does not take.
                this._profileSettings.SelectedProfile = this._profileSettings.QualetoProfiles[0];
                this.SelectedProfile = this._profileSettings.SelectedProfile;

                // The camera list is read once here. The property has no setter, so devices
                // attached later do not appear.
                this.CameraSources = Telerik.Windows.Controls.RadWebCam.GetVideoCaptureDevices();

                // Executing it publishes EditCompositionEvent with the text of the command
                // parameter.
                this._compositionEditCommand = new Telerik.Windows.Controls.DelegateCommand(CompositionEditCommandExecute);
            }
            catch (DependencyResolutionException e)
            {
                Logger.Error(e.Message + Resources.DependencyResolutionException_Message + e.StackTrace);

                // search the inner layers of exceptions to the original cause:
                Exception rootCause = e;
                // Walks to the innermost exception. For a chain A wrapping B wrapping C, the loop
                // stops at C, and C's message is logged and shown.
                while (rootCause.InnerException != null)
                    rootCause = rootCause.InnerException;

                Logger.Error(rootCause.Message);

                // The fixed apology text is the dialog body, and the root cause message becomes
                // the dialog title.
                MessageBox.Show(Resources.DependencyResolutionException_Sorry, rootCause.Message, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        #endregion

        private void WebServiceOnClientConnected(object sender)
        {
            // The pro state mirrors the web service's. This can
            // undo the true set in OnViewLoaded.
            this.IsPro = this._webService.IsPro;
        }

        /// <summary>
        /// Scanning is enabled once the view is loaded. For example, with no busy state, IsPro
        /// going from false to true turns CanScanDocument true.
        /// </summary>
        protected override void OnViewLoaded(object view)
        {
            this.IsPro = true;

            // The splash screen is faded out at most once. Clearing App._Splash stops a second
            // view load from fading it again.
            if (App._Splash != null)
            {
                App._Splash.SplashScreenFadeOut();
                App._Splash = null;
            }
        }

        /// <summary>
        /// Activation is passed on only if the main screen implements IActivate; otherwise nothing
        /// happens.
        /// </summary>
        protected override void OnActivate()
        {
            (this.MainScreen as IActivate)?.Activate();
        }

        // The workspace goes with this screen, and is closed (its layout saved, SaveLayoutOnExit) only with the
        // program: when the shell itself is no longer active. A move to the settings leaves it open.
        protected override void OnDeactivate(bool close)
        {
            (this.MainScreen as IDeactivate)?.Deactivate(close && this.Parent is IActivate { IsActive: false });
        }

        /// <summary>
        /// Guarded by CanConfigure. The busy message is published before the navigation request, so
        /// the busy state is raised before the settings screen is reached.
        /// </summary>
        public void Configure()
        {
            _eventAggregator.PublishOnUIThread(new ViewBusyEvent());
            _eventAggregator.PublishOnUIThread(new NavigateEvent(NavigateEvent.Screen.Settings));
        }

        /// <summary>
        /// Every toolbar action except ScanAbort and Configure is funnelled through here, with this
        /// view model as the sender and an optional parameter.
        /// </summary>
        public void SendButtonEvent(ToolbarButtonEvent.Button button, object param = null)
        {
            this._eventAggregator.PublishOnUIThread(new ToolbarButtonEvent(this, button, param));
        }

        public void OpenDocument()
        {
            this.SendButtonEvent(ToolbarButtonEvent.Button.Open);
        }

        /// <summary>
        /// Guarded by CanScanDocument. A null parameter sends an empty profile name; a non-string
        /// parameter fails the cast with InvalidCastException.
        /// </summary>
        public void ScanDocument(object o)
        {
            string profileName = string.Empty;

            if (o != null)
            {
                profileName = (string)o;
            }

            // Abort is disabled before the scan event goes out. It is turned on again only by a
            // later Scanning state.
            this.CanScanAbort = false;
            this.SendButtonEvent(ToolbarButtonEvent.Button.Scan, profileName);
        }

        /// <summary>
        /// The parameter is ignored; the camera request carries no payload.
        /// </summary>
        public void CameraCapture(object o)
        {
            this.SendButtonEvent(ToolbarButtonEvent.Button.Camera);
        }

        /// <summary>
        /// A null parameter changes nothing. A non-profile object becomes null through the as cast,
        /// so SelectedProfile is cleared while SelectedProfileName keeps its old value, and the
        /// event carries a null name.
        /// </summary>
        public void SwitchProfile(object o)
        {
            if (o == null)
                return;

            var profile = o as QualetoProfileBase;

            this.SelectedProfile = profile;

            this.SendButtonEvent(ToolbarButtonEvent.Button.SwitchProfile, profile?.ProfileName);
        }

        public void ClearAll()
        {
            this.SendButtonEvent(ToolbarButtonEvent.Button.Clear);
        }

        /// <summary>
        /// Publishes the same kind of event that SendButtonEvent would build with a null parameter.
        /// CanScanAbort is left as it is until the next ScanStateChangedEvent.
        /// </summary>
        public void ScanAbort()
        {
            _eventAggregator.PublishOnUIThread(new ToolbarButtonEvent(
                this, ToolbarButtonEvent.Button.ScanAbort, null));
        }

        /// <summary>
        /// Guarded by CanCompositionAbort, which is true only while IsCompositionBusy is true.
        /// </summary>
        public void CompositionAbort()
        {
            this.SendButtonEvent(ToolbarButtonEvent.Button.Abort);
        }

        /// <summary>
        /// The parameter must not be null, because ToString is called on it directly.
        /// </summary>
        private void CompositionEditCommandExecute(object obj)
        {
            _eventAggregator.PublishOnUIThread(new EditCompositionEvent(obj.ToString()));
        }

        /// <summary>
        /// All flags are copied first, and change notifications are raised once afterwards by
        /// NotifyCanComposition, because the setters of these properties raise none. A flag added
        /// here also needs a line there.
        /// </summary>
        public void Handle(UpdateCompositionToolboxEvent message)
        {
            this.CanSaveCompositionDocument = message.CanSaveCompositionDocument;
            this.CanSaveComposition = message.CanSaveComposition;

            this.CanInsertSplitterPage = message.CanInsertSplitterPage;
            this.CanInsertBlankPage = message.CanInsertBlankPage;
            this.CanDeleteBlankPages = message.CanDeleteBlankPages;

            this.CanRotatePagesCw = message.CanRotatePagesCw;
            this.CanRotatePagesCcw = message.CanRotatePagesCcw;

            this.CanFlipPages = message.CanFlipPages;
            this.CanDeletePages = message.CanDeletePages;
            this.CanUndoDeletePages = message.CanUndoDeletePages;

            this.CanClearComposition = message.CanClearComposition;
            this.CanCrop = message.CanCrop;

            this.IsBinarization = message.IsBinarization;
            this.IsOrientation = message.IsOrientation;
            this.IsDeskew = message.IsDeskew;
            this.IsDenoise = message.IsDenoise;

            this.IsSmoothing = message.IsSmoothing;
            this.IsInvertText = message.IsInvertText;
            this.IsDotRemoval = message.IsDotRemoval;
            this.IsLineRemoval = message.IsLineRemoval;

            NotifyCanComposition();
        }

        /// <summary>
        /// Raises one notification per composition toolbox property, so the bound controls read the
        /// values just copied. It must list the same properties as
        /// Handle(UpdateCompositionToolboxEvent).
        /// </summary>
        private void NotifyCanComposition()
        {
            this.NotifyOfPropertyChange(() => this.CanSaveCompositionDocument);
            this.NotifyOfPropertyChange(() => this.CanSaveComposition);
            this.NotifyOfPropertyChange(() => this.CanInsertSplitterPage);
            this.NotifyOfPropertyChange(() => this.CanInsertBlankPage);
            this.NotifyOfPropertyChange(() => this.CanDeleteBlankPages);

            this.NotifyOfPropertyChange(() => this.CanRotatePagesCw);
            this.NotifyOfPropertyChange(() => this.CanRotatePagesCcw);

            this.NotifyOfPropertyChange(() => this.CanFlipPages);
            this.NotifyOfPropertyChange(() => this.CanDeletePages);
            this.NotifyOfPropertyChange(() => this.CanUndoDeletePages);

            this.NotifyOfPropertyChange(() => this.CanClearComposition);
            this.NotifyOfPropertyChange(() => this.CanCrop);

            this.NotifyOfPropertyChange(() => this.IsBinarization);
            this.NotifyOfPropertyChange(() => this.IsOrientation);
            this.NotifyOfPropertyChange(() => this.IsDeskew);
            this.NotifyOfPropertyChange(() => this.IsDenoise);

            this.NotifyOfPropertyChange(() => this.IsSmoothing);
            this.NotifyOfPropertyChange(() => this.IsInvertText);
            this.NotifyOfPropertyChange(() => this.IsDotRemoval);
            this.NotifyOfPropertyChange(() => this.IsLineRemoval);
        }


        /// <summary>
        /// Clear All is enabled exactly when not busy; for example, IsBusy true sets CanClearAll
        /// false. Four handlers write CanClearAll, and whichever of them ran last decides its
        /// value.
        /// </summary>
        public void Handle(IsBusyEvent message)
        {
            this.IsBusy = message.IsBusy;
            this.CanClearAll = message.IsBusy == false;
        }

        /// <summary>
        /// Uses the same rule as IsBusyEvent but for the composition. The IsCompositionBusy setter
        /// refreshes CanCompositionAbort and the guards of Configure, Open, Scan and Switch
        /// Profile.
        /// </summary>
        public void Handle(CompositionBusyStateChangedEvent message)
        {
            this.IsCompositionBusy = message.IsBusy;
            this.CanClearAll = message.IsBusy == false;
        }

        public void Handle(ScanStateChangedEvent message)
        {
            // Abort is offered only while capturing. Any other state, including Stopped, turns it
            // off. ScanDocument also clears it before a new scan starts.
            this.CanScanAbort = message.State == ScanStateChangedEvent.ScanState.Scanning;
            // Here ClearAll follows the scan state alone: it is on when Stopped, whatever the busy or
            // document state.
            this.CanClearAll = message.State == ScanStateChangedEvent.ScanState.Stopped;
            // The states are compared by order, so every state declared after Stopped counts as busy.
            // A new state added before Stopped would leave IsBusy false.
            this.IsBusy = message.State > ScanStateChangedEvent.ScanState.Stopped;
        }

        /// <summary>
        /// ShowBusy feeds CanScanDocument, so showing the busy indicator also disables scanning.
        /// BusyContent is the content shown alongside it.
        /// </summary>
        public void Handle(SetShowBusyEvent message)
        {
            this.ShowBusy = message.IsBusy;
            this.BusyContent = message.BusyContent;
        }

        /// <summary>
        /// Needs documents and IsBusy false; IsCompositionBusy is not consulted. For example,
        /// AnyDocuments true with IsBusy false gives true, and AnyDocuments true with IsBusy true
        /// gives false.
        /// </summary>
        public void Handle(DocumentsChangedEvent message)
        {
            this.CanClearAll = message.AnyDocuments && this.IsBusy == false;
        }

        /// <summary>
        /// The message content is not read. It only prompts the output setting to be read again.
        /// </summary>
        public void Handle(UiStatusEvent message)
        {
            this.HideOpenDocumentButton = _outputSettings.HideOpenButton;
        }

        /// <summary>
        /// The list is created on the first message and then reused. It is cleared and refilled
        /// each time, so only the profiles for the latest name remain.
        /// </summary>
        public void Handle(TwainProfileChanged message)
        {
            if (this.TwainProfileListBoxItems == null)
            {
                this.TwainProfileListBoxItems = new ObservableCollection<string>();
            }

            this.TwainProfileListBoxItems.Clear();

            // A null name, or a name found in neither table, leaves the list empty, so
            // ShowTwainProfileList becomes false.
            if (message.ProfileName != null)
            {
                // The standard table is checked first. A name present in both tables lists only
                // its standard entries.
                if (TwainProfileManager.TwainProfiles.Keys.Contains(message.ProfileName))
                {
                    foreach (TwainProfile tp in TwainProfileManager.TwainProfiles[message.ProfileName])
                    {
                        this.TwainProfileListBoxItems.Add(tp.ProfileName);
                    }
                }
                else if (TwainProfileManager.KyoceraTwainProfiles.Keys.Contains(message.ProfileName))
                {
                    foreach (KyoceraTwainProfile tp in TwainProfileManager.KyoceraTwainProfiles[message.ProfileName])
                    {
                        this.TwainProfileListBoxItems.Add(tp.ProfileName);
                    }
                }
            }

            this.NotifyOfPropertyChange(() => this.ShowTwainProfileList);
        }

        public ObservableCollection<string> TwainProfileListBoxItems { get; set; }

        /// <summary>
        /// Filled once by the constructor from the capture devices present at that time.
        /// </summary>
        public ReadOnlyCollection<MediaFoundationDeviceInfo> CameraSources { get; }

        #region Properties MainViewModel

        /// <summary>
        /// Caliburn pairs Can&lt;Name&gt; properties with the methods of the same name as guards.
        /// These guards depend on the busy setters below to raise their change notifications.
        /// </summary>
        public bool CanConfigure => this.IsBusy == false && this.IsCompositionBusy == false;

        public bool CanOpenDocument => this.IsBusy == false && this.IsCompositionBusy == false;

        /// <summary>
        /// All four conditions must hold. For example, while IsPro is false, scanning stays
        /// disabled even when nothing is busy.
        /// </summary>
        public bool CanScanDocument => (this.IsBusy == false && this.IsCompositionBusy == false) && this.IsPro && this.ShowBusy == false;

        /// <summary>
        /// Also needs at least one profile. Changes to the profile collection raise no notification
        /// here; the guard is re-read only when IsBusy or IsCompositionBusy changes.
        /// </summary>
        public bool CanSwitchProfile
        {
            get
            {
                var items = this.QualetoProfiles;

                return this.IsBusy == false && this.IsCompositionBusy == false &&
                       (items != null && items.Count > 0);
            }
        }

        public bool CanCompositionAbort => this.IsCompositionBusy;

        /// <summary>
        /// True only after a TwainProfileChanged message has put at least one name into the list.
        /// </summary>
        public bool ShowTwainProfileList => this.TwainProfileListBoxItems != null && this.TwainProfileListBoxItems.Count > 0;


        /// <summary>
        /// Is main viewmodel is busy
        /// </summary>
        public bool IsBusy
        {
            get => _isBusy;
            // Notifies on every set, even when the value does not change. A new guard that reads
            // IsBusy must be added to this list, or its control will not refresh.
            set
            {
                _isBusy = value;

                this.NotifyOfPropertyChange(() => this.IsBusy);
                this.NotifyOfPropertyChange(() => this.CanSwitchProfile);
                this.NotifyOfPropertyChange(() => this.CanConfigure);
                this.NotifyOfPropertyChange(() => this.CanOpenDocument);
                this.NotifyOfPropertyChange(() => this.CanScanDocument);
            }
        }

        /// <summary>
        /// Starts false, so composition does not block the guards until a
        /// CompositionBusyStateChangedEvent arrives.
        /// </summary>
        private bool _isCompositionBusy = false;

        /// <summary>
        /// Is composition viewmodel busy
        /// </summary>
        public bool IsCompositionBusy
        {
            get => _isCompositionBusy;
            // Notifies each guard that reads IsCompositionBusy, including CanCompositionAbort,
            // which IsBusy does not affect.
            set
            {
                _isCompositionBusy = value;

                this.NotifyOfPropertyChange(() => this.IsCompositionBusy);
                this.NotifyOfPropertyChange(() => this.CanConfigure);
                this.NotifyOfPropertyChange(() => this.CanOpenDocument);
                this.NotifyOfPropertyChange(() => this.CanScanDocument);
                this.NotifyOfPropertyChange(() => this.CanCompositionAbort);
                this.NotifyOfPropertyChange(() => this.CanSwitchProfile);
            }
        }

        public bool ShowBusy
        {
            get => _showBusy;
            // Only CanScanDocument reads ShowBusy; the Configure and Open guards are notified as
            // well.
            set
            {
                _showBusy = value;
                this.NotifyOfPropertyChange(() => this.ShowBusy);
                this.NotifyOfPropertyChange(() => this.CanConfigure);
                this.NotifyOfPropertyChange(() => this.CanOpenDocument);
                this.NotifyOfPropertyChange(() => this.CanScanDocument);
            }
        }

        public string BusyContent
        {
            get => _busyContent;
            set
            {
                _busyContent = value;
                this.NotifyOfPropertyChange(() => this.BusyContent);
            }
        }

        /// <summary>
        /// The private setter is written by the constructor and by Handle(UiStatusEvent), and it
        /// raises no notification of its own.
        /// </summary>
        public bool HideOpenDocumentButton
        {
            get => _hideOpenDocumentButton;
            private set => _hideOpenDocumentButton = value;
        }

        /// <summary>
        /// Set once by the constructor from the container; the view binds to it as the central
        /// content.
        /// </summary>
        public IScreen MainScreen
        {
            get => _mainScreen;
            private set
            {
                _mainScreen = value;
                this.NotifyOfPropertyChange(() => this.MainScreen);
            }
        }

        public IScreen StatusBar
        {
            get => _statusBar;
            private set
            {
                _statusBar = value;
                this.NotifyOfPropertyChange(() => this.StatusBar);
            }
        }

        /// <summary>
        /// Written by OnViewLoaded and, when a web service exists, by its ClientConnected handler;
        /// whichever runs last decides. Only CanScanDocument reads it.
        /// </summary>
        public bool IsPro
        {
            get => _isPro;
            set
            {
                _isPro = value;

                this.NotifyOfPropertyChange(() => this.IsPro);
                this.NotifyOfPropertyChange(() => this.CanScanDocument);
            }
        }

        /// <summary>
        /// Guard for ScanAbort. It is cleared by ScanDocument and set only while a
        /// ScanStateChangedEvent reports Scanning.
        /// </summary>
        public bool CanScanAbort
        {
            get => _canScanAbort;
            set
            {
                _canScanAbort = value;
                this.NotifyOfPropertyChange(() => this.CanScanAbort);
            }
        }

        /// <summary>
        /// Guard for ClearAll. It is written by the IsBusy, composition busy, scan state and
        /// document handlers, each with its own rule.
        /// </summary>
        public bool CanClearAll
        {
            get => _canClearAll;
            set
            {
                _canClearAll = value;
                this.NotifyOfPropertyChange(() => this.CanClearAll);
            }
        }

        private readonly ICommand _scanCommand;

        /// <inheritdoc />
        public ICommand ScanCommand => _scanCommand;

        private readonly ICommand _switchProfileCommand;

        /// <inheritdoc />
        public ICommand SwitchProfileCommand => _switchProfileCommand;

        /// <summary>
        /// Builds a new brush from the current color on every read; nothing raises a change
        /// notification for it.
        /// </summary>
        public SolidColorBrush ThemeColor { get { return new SolidColorBrush(Constants.GetCurrentColor()); } }

        /// <summary>
        /// Passes the settings collection straight through, so the view and the settings share one
        /// instance.
        /// </summary>
        public ObservableCollection<QualetoProfileBase> QualetoProfiles => this._profileSettings.QualetoProfiles;


        public string SelectedProfileName
        {
            get => _selectedProfileName;
            set
            {
                _selectedProfileName = value;

                this.NotifyOfPropertyChange(() => this.SelectedProfileName);
            }
        }

        /// <summary>
        /// A null value keeps the previous SelectedProfileName, so the name and the profile can
        /// diverge.
        /// </summary>
        public QualetoProfileBase SelectedProfile
        {
            get => _selectedProfile;
            set
            {
                _selectedProfile = value;

                // ReSharper disable once UseNullPropagation
                if (_selectedProfile != null)
                {
                    this.SelectedProfileName = _selectedProfile.ProfileName;
                }

                this.NotifyOfPropertyChange(() => this.SelectedProfile);
            }
        }

        private readonly ICommand _compositionEditCommand;

        /// <inheritdoc />
        public ICommand CompositionEditCommand => _compositionEditCommand;

        /// <summary>
        /// Written only through its setter, which raises its own notification, unlike the
        /// composition flags below.
        /// </summary>
        public bool IsShowCompositionToolbox
        {
            get => _isShowCompositionToolbox;
            set
            {
                _isShowCompositionToolbox = value;
                this.NotifyOfPropertyChange(() => this.IsShowCompositionToolbox);
            }
        }

        public bool IsShowCompositionImgProcessing
        {
            get => _isShowCompositionImgProcessing;
            set
            {
                _isShowCompositionImgProcessing = value;
                this.NotifyOfPropertyChange(() => this.IsShowCompositionImgProcessing);
            }
        }

        /// <summary>
        /// The composition Can* and Is* flags below have plain setters. Their notifications come
        /// only from NotifyCanComposition, after Handle(UpdateCompositionToolboxEvent) has copied
        /// them all.
        /// </summary>
        public bool CanSaveCompositionDocument
        {
            get => _canSaveCompositionDocument;
            set => _canSaveCompositionDocument = value;
        }

        public bool CanSaveComposition
        {
            get => _canSaveComposition;
            set => _canSaveComposition = value;
        }

        public bool CanInsertSplitterPage
        {
            get => _canInsertSplitterPage;
            set => _canInsertSplitterPage = value;
        }

        public bool CanInsertBlankPage
        {
            get => _canInsertBlankPage;
            set => _canInsertBlankPage = value;
        }

        public bool CanDeleteBlankPages
        {
            get => _canDeleteBlankPages;
            set => _canDeleteBlankPages = value;
        }

        public bool CanRotatePagesCw
        {
            get => _canRotatePagesCw;
            set => _canRotatePagesCw = value;
        }

        public bool CanRotatePagesCcw
        {
            get => _canRotatePagesCcw;
            set => _canRotatePagesCcw = value;
        }

        public bool CanFlipPages
        {
            get => _canFlipPages;
            set => _canFlipPages = value;
        }

        public bool CanDeletePages
        {
            get => _canDeletePages;
            set => _canDeletePages = value;
        }

        public bool CanUndoDeletePages
        {
            get => _canUndoDeletePages;
            set => _canUndoDeletePages = value;
        }

        public bool CanClearComposition
        {
            get => _canClearComposition;
            set => _canClearComposition = value;
        }

        public bool CanCrop
        {
            get => _canCrop;
            set => _canCrop = value;
        }

        /// <summary>
        /// These image processing flags follow the same rule: they are copied from the toolbox
        /// message and announced in one batch.
        /// </summary>
        public bool IsBinarization
        {
            get => _isBinarization;
            set => _isBinarization = value;
        }

        public bool IsOrientation
        {
            get => _isOrientation;
            set => _isOrientation = value;
        }

        public bool IsDeskew
        {
            get => _isDeskew;
            set => _isDeskew = value;
        }

        public bool IsDenoise
        {
            get => _isDenoise;
            set => _isDenoise = value;
        }

        public bool IsSmoothing
        {
            get => _isSmoothing;
            set => _isSmoothing = value;
        }

        public bool IsInvertText
        {
            get => _isInvertText;
            set => _isInvertText = value;
        }

        public bool IsDotRemoval
        {
            get => _isDotRemoval;
            set => _isDotRemoval = value;
        }

        public bool IsLineRemoval
        {
            get => _isLineRemoval;
            set => _isLineRemoval = value;
        }

        #endregion Properties MainViewModel

        #region Properties toolbar button

        /// <summary>
        /// Each caption reads its resource string again on every get, and nothing raises change
        /// notifications for these captions.
        /// </summary>
        public string AbortCaption => Resources.Caption_Abort;

        public string AbortToolTip => Resources.Caption_Abort_Operation;

        public string AbortOperationTooltip => Resources.Caption_AbortOperationTooltip;

        public string ConfigureCaption => Resources.Caption_Configure;

        public string ConfigureToolTip => Resources.Caption_Configure_Tooltip;

        public string OpenCaption => Resources.Caption_Open;

        public string OpenToolTip => Resources.Caption_Open_Tooltip;

        public string ScanCaption => Resources.Caption_Scan;

        public string ScanToolTip => Resources.Caption_ScanDoc_Tooltip;

        public string SwitchProfilesTooltip => Resources.Caption_SwitchProfile;

        public string SwitchCaption => Resources.Caption_Switch;

        public string ClearAllCaption => Resources.Caption_ClearAll;

        public string ClearAllToolTip => Resources.Caption_ClearAll_Tooltip;

        public string CameraCaption => Resources.Caption_Camera;

        public string CameraDescriptionCaption => Resources.Caption_Camera_Description;

        public string ShowToolboxCaption => Resources.Caption_Show_Toolbox;

        public string ShowCompositionToolboxTooltip => Resources.Caption_ShowCompositionToolbox_Tooltip;

        public string CompositionToolboxCaption => Resources.Caption_Composition_Toolbox;

        public string CompositionToolboxTooltip => Resources.Caption_CompositionToolboxTooltip;

        public string ShowCompositionImgProcessingTooltip => Resources.Caption_ShowCompositionImgProcessing_Tooltip;

        public string CompositionImgProcessingCaption => Resources.Caption_CompositionImgProcessing;

        public string CompositionImgProcessingTooltip => Resources.Caption_CompositionImgProcessing_Tooltip;

        public string SaveCompositionCaption => Resources.Caption_SaveCompositionCaption;

        public string SaveCompositionTooltip => Resources.Caption_SaveCompositionTooltip;

        public string InsertSplitterPageCaption => Resources.Caption_InsertSplitterPageCaption;

        public string InsertSplitterPageTooltip => Resources.Caption_InsertSplitterPageTooltip;

        public string InsertBlankPageCaption => Resources.Caption_InsertBlankPageCaption;

        public string InsertBlankPageTooltip => Resources.Caption_InsertBlankPageTooltip;

        public string DeleteBlankPagesCaption => Resources.Caption_DeleteBlankPagesCaption;

        public string DeleteBlankPagesTooltip => Resources.Caption_DeleteBlankPagesTooltip;

        public string RotatePageCwCaption => Resources.Caption_RotatePageCwCaption;

        public string RotatePageCwTooltip => Resources.Caption_RotatePageCwTooltip;

        public string RotatePageCcwCaption => Resources.Caption_RotatePageCcwCaption;

        public string RotatePageCcwTooltip => Resources.Caption_RotatePageCcwTooltip;

        public string FlipPageCaption => Resources.Caption_FlipPageClockwiseCaption;

        public string FlipPageTooltip => Resources.Caption_FlipPageCaption;

        public string DeletePagesCaption => Resources.Caption_DeletePagesCaption;

        public string DeletePagesTooltip => Resources.Caption_DeletePagesTooltip;

        public string UndoCaption => Resources.Caption_UndoCaption;

        public string UndoDeletePagesTooltip => Resources.Caption_UndoDeletePagesTooltip;

        public string ClearCompositionCaption => Resources.Caption_ClearCompositionCaption;

        public string ClearCompositionTooltip => Resources.Caption_ClearCompositionTooltip;

        public string CropCaption => Resources.Caption_CropCaption;

        public string CropTooltip => Resources.Caption_CropTooltip;

        /// <summary>
        /// These captions are static, so they can be read without an instance of the view model.
        /// </summary>
        public static string BinarizationCaption => Resources.Caption_BinarizationCaption;

        public static string OrientationCaption => Resources.Caption_OrientationCaption;

        public static string DeskewCaption => Resources.Caption_DeskewCaption;

        public static string DenoiseCaption => Resources.Caption_DenoiseCaption;

        public static string SmoothingCaption => Resources.Caption_SmoothingCaption;

        public static string DotRemovalCaption => Resources.Caption_DotRemovalCaption;

        public static string InvertTextCaption => Resources.Caption_InvertTextCaption;

        public static string LineRemovalCaption => Resources.Caption_LineRemovalCaption;

        public static string SaveSearchablePdfCaption => Resources.Caption_SaveSearchablePdfCaption;

        public static string SavePdfCaption => Resources.Caption_SavePdfCaption;

        public static string SaveDocxCaption => Resources.Caption_SaveDocxCaption;

        public static string SaveXlsxCaption => Resources.Caption_SaveXlsxCaption;

        #endregion Properties toolbar button

        #region Const

        /// <summary>
        /// The backing fields start at false or null. So, until events arrive, the non-scan guards
        /// are enabled, scanning waits for IsPro, and Clear All and Scan Abort start disabled.
        /// </summary>
        private bool _isBusy;

        private bool _showBusy;

        private string _busyContent;

        private IScreen _mainScreen;

        private IScreen _statusBar;

        private bool _isPro;

        private bool _canScanAbort;

        private bool _canClearAll;

        private bool _hideOpenDocumentButton;

        private string _selectedProfileName;

        private QualetoProfileBase _selectedProfile;

        private bool _isShowCompositionToolbox;

        private bool _isShowCompositionImgProcessing;

        private bool _canSaveCompositionDocument;

        private bool _canSaveComposition;

        private bool _canInsertSplitterPage;

        private bool _canInsertBlankPage;

        private bool _canDeleteBlankPages;

        private bool _canRotatePagesCw;

        private bool _canRotatePagesCcw;

        private bool _canFlipPages;

        private bool _canDeletePages;

        private bool _canUndoDeletePages;

        private bool _canClearComposition;

        private bool _canCrop;

        private bool _isBinarization;

        private bool _isOrientation;

        private bool _isDeskew;

        private bool _isDenoise;

        private bool _isSmoothing;

        private bool _isInvertText;

        private bool _isDotRemoval;

        private bool _isLineRemoval;

        #endregion
    }
}
