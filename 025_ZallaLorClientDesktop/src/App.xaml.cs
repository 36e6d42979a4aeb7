using System.Diagnostics;
using System.Reflection;
using System.Windows;
using ZallaLor.Client.Desktop.Views;
using SplashScreen = ZallaLor.Client.Desktop.Views.SplashScreen;

namespace ZallaLor.Client.Desktop
{
    public partial class App : Application
    {
        /// <summary>
        /// Public static so other code can reach the splash screen and close it after startup.
        /// </summary>
        public static SplashScreen _Splash;

        /// <summary>
        /// The image editor open in the workspace, if any; its running tool is cancelled when the
        /// shell is deactivated.
        /// </summary>
        public static IImageEditor _ImageEditor;

        /// <summary>
        /// Asks the application to shut down; the caller's code runs on until it returns to the
        /// dispatcher.
        /// </summary>
        public static void Exitapp()
        {
            Current?.Shutdown();
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            // Set runs only when no other process with this name exists; otherwise IsFirst stays
            // false without creating the mutex.
            if (Process.GetProcessesByName(Process.GetCurrentProcess().ProcessName).Length <= 1)
            {
                // The process-count check and the mutex are separate steps, so two instances
                // started together can both get here; the mutex created flag then decides which
                // one is first.
                FirstInstance.Set();
            }

            // The splash is shown before base.OnStartup, so it appears before the bootstrapper
            // opens the shell.
            ShowSplashScreen();

            // Closing the mutex on exit lets the next launch become first.
            Exit += new ExitEventHandler(CloseMutexHandler);

            SetTheme();

            base.OnStartup(e);
        }

        private static void ShowSplashScreen()
        {
            // The splash text is the file version of the running executable.
            _Splash = new SplashScreen(FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).FileVersion);

            _Splash.Show();
        }

        /// <summary>
        /// Each colour is read from application resources by key, and that key is passed as the
        /// first argument.
        /// </summary>
        private static void SetTheme()
        {
            Theming.SetVisual("BackgroundBrushValueOverall");
            Theming.SetNormalBrush("BackgroundBrushValueOverall");
            Theming.SetFontFamily("BackgroundBrushValueOverall");
            Theming.SetFontSize("BackgroundBrushValueOverall");

            // A key that is missing or holds something other than a Color falls back to
            // default(Color), which is transparent black.
            Theming.SetSurface("BackgroundBrushValueOverall", Current.Resources["BackgroundBrushValueOverall"] as System.Windows.Media.Color? ?? default(System.Windows.Media.Color));

            Theming.SetDataBackground("DataBackgroundBrushValueOverall", Current.Resources["DataBackgroundBrushValueOverall"] as System.Windows.Media.Color? ?? default(System.Windows.Media.Color));
            Theming.SetControlBackground("ControlBackgroundBrushValueOverall", Current.Resources["ControlBackgroundBrushValueOverall"] as System.Windows.Media.Color? ?? default(System.Windows.Media.Color));
            Theming.SetControlOuterBackground("ControlOuterBackgroundBrushValueOverall", Current.Resources["ControlOuterBackgroundBrushValueOverall"] as System.Windows.Media.Color? ?? default(System.Windows.Media.Color));

            Theming.SetItemText("ItemTextBrushValueOverall", Current.Resources["ItemTextBrushValueOverall"] as System.Windows.Media.Color? ?? default(System.Windows.Media.Color));
            Theming.SetErrorText("ErrorTextBrushValueOverall", Current.Resources["ErrorTextBrushValueOverall"] as System.Windows.Media.Color? ?? default(System.Windows.Media.Color));
            Theming.SetPressedText("PressedTextBrushValueOverall", Current.Resources["PressedTextBrushValueOverall"] as System.Windows.Media.Color? ?? default(System.Windows.Media.Color));

            Theming.SetBackground("BackgroundBrushValueBackground", Current.Resources["BackgroundBrushValueBackground"] as System.Windows.Media.Color? ?? default(System.Windows.Media.Color));
            Theming.SetBackgroundControl("BackgroundBrushValueControl", Current.Resources["BackgroundBrushValueControl"] as System.Windows.Media.Color? ?? default(System.Windows.Media.Color));
            Theming.SetInputBackground("BackgroundBrushValueTextBox", Current.Resources["BackgroundBrushValueTextBox"] as System.Windows.Media.Color? ?? default(System.Windows.Media.Color));
            Theming.SetFocusBackground("BackgroundBrushValueFocusBorder", Current.Resources["BackgroundBrushValueFocusBorder"] as System.Windows.Media.Color? ?? default(System.Windows.Media.Color));
            Theming.SetErrorBackground("BackgroundBrushValueErrorBorder", Current.Resources["BackgroundBrushValueErrorBorder"] as System.Windows.Media.Color? ?? default(System.Windows.Media.Color));
            Theming.SetPressedBackground("BackgroundBrushValuePressedBorder", Current.Resources["BackgroundBrushValuePressedBorder"] as System.Windows.Media.Color? ?? default(System.Windows.Media.Color));

            Theming.SetPrimaryBackground("BackgroundBrushValuePrimary", Current.Resources["BackgroundBrushValuePrimary"] as System.Windows.Media.Color? ?? default(System.Windows.Media.Color));
            Theming.SetSelected("BackgroundBrushValueSelected", Current.Resources["BackgroundBrushValueSelected"] as System.Windows.Media.Color? ?? default(System.Windows.Media.Color));
            Theming.SetDisabled("BackgroundBrushValueDisabled", Current.Resources["BackgroundBrushValueDisabled"] as System.Windows.Media.Color? ?? default(System.Windows.Media.Color));
            Theming.SetInactiveSelection("BackgroundBrushValueInactiveSelection", Current.Resources["BackgroundBrushValueInactiveSelection"] as System.Windows.Media.Color? ?? default(System.Windows.Media.Color));
            Theming.SetLine("BackgroundBrushValueLine", Current.Resources["BackgroundBrushValueLine"] as System.Windows.Media.Color? ?? default(System.Windows.Media.Color));
            Theming.SetLight("BackgroundBrushValueLight", Current.Resources["BackgroundBrushValueLight"] as System.Windows.Media.Color? ?? default(System.Windows.Media.Color));
            Theming.SetMediumDark("BackgroundBrushValueMediumDark", Current.Resources["BackgroundBrushValueMediumDark"] as System.Windows.Media.Color? ?? default(System.Windows.Media.Color));
            Theming.SetMedium("BackgroundBrushValueMedium", Current.Resources["BackgroundBrushValueMedium"] as System.Windows.Media.Color? ?? default(System.Windows.Media.Color));
            Theming.SetGrayLight("BackgroundBrushValueGrayLight", Current.Resources["BackgroundBrushValueGrayLight"] as System.Windows.Media.Color? ?? default(System.Windows.Media.Color));
            Theming.SetGray("BackgroundBrushValueGray", Current.Resources["BackgroundBrushValueGray"] as System.Windows.Media.Color? ?? default(System.Windows.Media.Color));
            Theming.SetMediumLight("BackgroundBrushValueMediumLight", Current.Resources["BackgroundBrushValueMediumLight"] as System.Windows.Media.Color? ?? default(System.Windows.Media.Color));
            Theming.SetGrayDark("BackgroundBrushValueGrayDark", Current.Resources["BackgroundBrushValueGrayDark"] as System.Windows.Media.Color? ?? default(System.Windows.Media.Color));
            Theming.SetDark("BackgroundBrushValueDark", Current.Resources["BackgroundBrushValueDark"] as System.Windows.Media.Color? ?? default(System.Windows.Media.Color));
            Theming.SetDarkest("BackgroundBrushValueDarkest", Current.Resources["BackgroundBrushValueDarkest"] as System.Windows.Media.Color? ?? default(System.Windows.Media.Color));
            Theming.SetBackgroundBrush("BackgroundBrushValueOverall", Current.Resources["BackgroundBrushValueOverall"] as System.Windows.Media.Color? ?? default(System.Windows.Media.Color));

            // 0, 1 and 2 give the first, second and third colour their order.
            Theming.SetFirstColor("BackgroundBrushValueOverall", 0);
            Theming.SetSecondColor("BackgroundBrushValueOverall", 1);
            Theming.SetThirdColor("BackgroundBrushValueOverall", 2);

            Theming.ShowColorPreview = false;
        }

        /// <summary>
        /// Runs on the Exit event; Release tolerates Set never having run.
        /// </summary>
        private static void CloseMutexHandler(object sender, ExitEventArgs exitEventArgs)
        {
            FirstInstance.Release();
        }
    }
}
