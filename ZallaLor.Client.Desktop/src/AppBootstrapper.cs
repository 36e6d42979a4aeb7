/*
 * Configures the Caliburn.Micro application on an Autofac container with ShellViewModel as root.
 * The constructor sets up logging, UI culture and binding conventions; ConfigureContainer
 * registers persisted settings, services and screens; OnStartup shows the shell; and OnExit flags
 * the session manager as closing and closes the web service's socket. Settings objects are loaded
 * once through their persistence classes and shared, while screens not marked SingleInstance are
 * created fresh on each resolve. SelectAssemblies adds the user-controls assembly so view and
 * view-model lookup covers its types too.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using Autofac;
using Caliburn.Micro;
using Caliburn.Micro.Autofac;
using NLog;
using Qualeto.CSCommon.Interfaces;
using Qualeto.CSCommon.Licensing;
using ZallaLor.Client.Desktop.Interfaces;
using ZallaLor.Client.Desktop.ViewModels;
using ZallaLor.Client.Networking;
using ZallaLor.Client.Networking.Cache;
using ZallaLor.Client.Networking.Interfaces;
using ZallaLor.Client.Settings.Interfaces;
using ZallaLor.Client.Settings.Persistence;
using ZallaLor.Client.UserControls;
using ZallaLor.Client.UserControls.Events;
using ZallaLor.Client.UserControls.Helpers;
using ZallaLor.Client.UserControls.Interfaces;
using ZallaLor.Client.UserControls.ViewModels;
using ZallaLor.Client.UserControls.ViewModels.Toolbox;
using ZallaLor.Client.Ui.Common;
using ZallaLor.Common;
using ZallaLor.Ui.Common;
using ZallaLor.SystemTypes.Interfaces;

namespace ZallaLor.Client.Desktop
{
    public class AppBootstrapper : AutofacBootstrapper<ShellViewModel>
    {
        /// <summary>
        /// Set in OnStartup and read in OnExit; it stays null if OnStartup never ran, which the
        /// null-conditional in OnExit allows.
        /// </summary>
        private ISessionManager _sessionManager;

        private static readonly Logger Logger = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// ConfigureLogging runs first so that failures in the later steps reach the configured
        /// logger. A failure is logged, written to debug output and shown in a message box, but not
        /// rethrown, so construction and startup carry on.
        /// </summary>
        public AppBootstrapper()
        {
            try
            {
                ConfigureLogging();
                SetApplicationLanguage();
                BootstrapManager.AddBootstrapConvention(this);
                BootstrapManager.SetupConvention();
                BootstrapManager.PasswordBoxViewModelBindings(this);
                // Lets a PasswordBox bind by convention through the attached BoundPassword
                // property, refreshed on PasswordChanged, because PasswordBox.Password is not a
                // dependency property.
                ConventionManager.AddElementConvention<PasswordBox>(PasswordBoxHelper.BoundPasswordProperty, "Password", "PasswordChanged");
            }
            catch (Exception ex)
            {
                Logger.Error(ex.ToString());

                System.Diagnostics.Debug.WriteLine("ZallaLorClient applicaion cannot be started, because an initialization exception appeared !!! ");
                System.Windows.MessageBox.Show("ZallaLorClient applicaion cannot be started, because an initialization exception appeared !!! ", ex.ToString() + ex.StackTrace);
            }
        }

        private void ConfigureLogging()
        {
            var loggingSettingsFile = Framework.GetLoggingSettingsFile();

            // The settings file, when present, is turned into text by XmlToDictionary; otherwise
            // an empty string is passed. Unless the section read back equals
            // "NLogLoggingConfiguration", DefaultNLogConfiguration.Set applies the built-in setup.
            var nLogSection = Settings.GetNLogFactorySection<XmlToDictionary>(System.IO.File.Exists(loggingSettingsFile) ? new XmlToDictionary(loggingSettingsFile).ToString() : "");

            if (!nLogSection.Equals("NLogLoggingConfiguration"))
            {
                DefaultNLogConfiguration.Set();
            }
        }

        protected override void ConfigureBootstrapper()
        {
            BootstrapManager.AutoSubscribeEventAggregatorHandlers(this);
            DisplayRootViewForBootstrapper(autoLocateIShellViewForCurrentAssemblyWhichInheritFromILayoutShell: false);

            // nameof yields the key "Binding"; its resolver returns the action execution context
            // itself, so an action parameter using that key receives the whole context.
            MessageBinder.SpecialValues.Add(nameof(ExpressionToolBinding.Binding), ctx => ctx);
        }

        public static void SetApplicationLanguage()
        {
            var activeCulture = Framework.GetCurrentUICulture();

            // A null, empty or whitespace name leaves the UI culture unchanged. An unknown name
            // makes the CultureInfo constructor throw CultureNotFoundException, which is only
            // logged. DefaultThreadCurrentUICulture applies to threads without an explicitly set
            // UI culture.
            if (!string.IsNullOrWhiteSpace(activeCulture))
            {
                try
                {
                    System.Globalization.CultureInfo.DefaultThreadCurrentUICulture = new System.Globalization.CultureInfo(activeCulture);
                }
                catch (Exception ex)
                {
                    Logger.Error(ex.ToString());
                }
            }
        }

        /// <summary>
        /// Autofac's default lifetime creates a new object per resolve. Only registrations ending
        /// in SingleInstance share one object for the container's lifetime, so state in, say,
        /// MainViewModel or QualetoLicense is seen by every consumer.
        /// </summary>
        protected override void ConfigureContainer(ContainerBuilder builder)
        {
            // Each settings contract is loaded once and shared (see ConfigureSettings). A
            // persistence type without a public parameterless constructor throws here and aborts
            // container setup.
            ConfigureSettings<PersistUserSessionSettings, IUserSessionSettings>(builder);
            ConfigureSettings<PersistInputSettings, IInputSettings>(builder);
            ConfigureSettings<PersistOutputSettings, IOutputSettings>(builder);
            ConfigureSettings<PersistQualetoTemplatesSettings, IQualetoTemplatesSettings>(builder);
            ConfigureSettings<PersistProfilesSettings, IProfilesSettings>(builder);
            ConfigureSettings<PersistExpressionStore, IExpressionStore>(builder);
            ConfigureSettings<PersistInfoSettings, IInfoSettings>(builder);
            ConfigureSettings<PersistConcurrentSessionSettings, IConcurrentSessionSettings>(builder);
            ConfigureSettings<PersistCapturePackSettings, ICapturePackSettings>(builder);

            ConfigureNetworkedComponents(builder);

            builder.RegisterType<CmLogger>().As<ILog>();
            builder.RegisterType<TelerikWindowManager>().As<IWindowManager>();

            builder.RegisterType<FileStreamFactory>().As<IFileStreamFactory>();
            builder.RegisterType<ZallaLor.Common.Directory>().As<IDirectory>();
            builder.RegisterType<ZallaLor.Common.File>().As<IFile>();

            builder.RegisterType<ShellViewModel>().As<IShell>();
            builder.RegisterType<SettingsViewModel>().As<ISettingsScreen>();
            builder.RegisterType<SettingsInfoViewModel>().As<IInfoScreen>();
            builder.RegisterType<SettingsUpdateAvailableViewModel>().As<IUpdateAvailableScreen>();
            builder.RegisterType<SettingsCheckUpdateViewModel>().As<ICheckUpdateScreen>();
            builder.RegisterType<StatusbarViewModel>().As<IStatusbarScreen>();
            builder.RegisterType<RegisterClientViewModel>().As<IRegisterClient>();
            builder.RegisterType<SigningViewModel>().As<ISigningScreen>();
            builder.RegisterType<CompareViewModel>().As<ICompareScreen>().SingleInstance();
            builder.RegisterType<CameraViewModel>().As<ICameraScreen>().SingleInstance();
            builder.RegisterType<MainViewModel>().As<IMainScreen>().SingleInstance();
            builder.RegisterType<DesktopClientMainViewModel>().As<IDesktopClientMainScreen>().SingleInstance();
            builder.RegisterType<ExpressionEditorViewModel>().As<IExpressionEditorScreen>().SingleInstance();
            builder.RegisterType<QualetoLicense>().As<IQualetoLicense>().SingleInstance();

            builder.RegisterType<LoginViewModel>().As<IAuthenticationScreen>().SingleInstance();
            builder.RegisterType<FileRepository>().As<IFileRepository>().SingleInstance();
        }

        private void ConfigureNetworkedComponents(ContainerBuilder builder)
        {
            builder.RegisterType<SessionManager>().As<ISessionManager>();

            builder.RegisterType<TemplatesCache>().As<ITemplatesCache>();

            builder.RegisterType<BrowseQuestionViewModel>().As<IBrowseQuestionScreen>();

            builder.RegisterType<EditQuestionViewModel>().As<IEditQuestionScreen>();
            builder.RegisterType<ListQuestionViewModel>().As<IListQuestionScreen>();
            builder.RegisterType<EditListQuestionViewModel>().As<IEditListQuestionScreen>();

            builder.RegisterType<SettingsUploadViewModel>().As<IUploadSettingsScreen>();
            // AsSelf also makes the view model resolvable by its concrete type, not only through
            // the interface.
            builder.RegisterType<UploadDocumentsViewModel>().As<IUploadDocumentsScreen>().AsSelf();
            builder.RegisterType<SettingsInputViewModel>().As<IInputSettingsScreen>();
            builder.RegisterType<SettingsOutputViewModel>().As<IOutputSettingsScreen>();
            builder.RegisterType<SettingsQualetoTemplatesViewModel>().As<IQualetoTemplatesSettingsScreen>();
            builder.RegisterType<SettingsProfilesViewModel>().As<IProfilesSettingsScreen>();
            builder.RegisterType<QuestionsViewModel>().As<IQuestionsScreen>().SingleInstance();

            // One shared WebService, which is why OnExit can resolve it and close the socket
            // everyone else used.
            builder.RegisterType<ZallaLor.Client.Networking.WebService>().As<IWebService>().SingleInstance();
        }

        /// <summary>
        /// TP is the persistence class and T the settings contract. TP is registered for
        /// IPersistence&lt;T&gt; with the default lifetime, so consumers of that interface get new
        /// TP objects. A separate TP is built right here; its GetInstance runs on the first resolve
        /// of T, and that result is reused afterwards.
        /// </summary>
        private static void ConfigureSettings<TP, T>(ContainerBuilder builder)
        {
            builder.RegisterType<TP>().As<IPersistence<T>>();

            var ctor = typeof(TP).GetConstructor(new Type[0]);

            if (ctor == null)
            {
                throw new InvalidOperationException("Failed to infer constructor");
            }

            var instance = (IPersistence<T>)ctor.Invoke(null);

            builder.Register(s => instance.GetInstance()).As<T>().SingleInstance();
        }

        protected override void OnStartup(object sender, StartupEventArgs e)
        {
            _sessionManager = Container.Resolve<ISessionManager>();

            DisplayRootViewFor<IShell>();
        }

        protected override void OnExit(object sender, EventArgs e)
        {
            // Null-conditional assignment: Closing is set only when a session manager was
            // resolved, and before the socket is closed below.
            _sessionManager?.Closing = true;

            var webService = Container.Resolve<IWebService>();

            webService?.WebSocket.Close();

            base.OnExit(sender, e);
        }

        protected override IEnumerable<Assembly> SelectAssemblies()
        {
            // The user-controls DLL is loaded from the executable's directory and appended to the
            // base selection, so Caliburn also looks up views and view models there.
            // Assembly.LoadFrom throws FileNotFoundException if the DLL is absent.
            var applicationPath = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

            var assemblies = base.SelectAssemblies();

            return assemblies.Concat(new[]
            {
                Assembly.LoadFrom(System.IO.Path.Combine(applicationPath ?? string.Empty, "ZallaLor.Client.UserControls.dll"))
            });
        }
    }
}
