/*
 * Starts and ends the WPF application. On startup it claims the single-instance mutex when no
 * other process shares this executable's name, shows a splash screen with the assembly's file
 * version, and hooks the Exit event so the mutex handle is closed. It then pushes colors read from
 * application resources into Theming before base startup continues. The static fields let other
 * code reach the splash screen and the open image editor, and Exitapp lets any code request
 * shutdown.
 */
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
        /// Holds the splash window created in ShowSplashScreen; null until OnStartup has run.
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
            // Current is null when no Application object exists, and then the call does nothing.
            Current?.Shutdown();
        }

        /// <summary>
        /// The order matters: instance check, splash, exit hook and theme all happen before
        /// base.OnStartup raises the Startup event, so handlers of that event already see the theme
        /// values.
        /// </summary>
        protected override void OnStartup(StartupEventArgs e)
        {
            // GetProcessesByName includes this process, so a length of 1 means no other process
            // with the same executable name runs. Only then is the mutex created; in a second copy
            // Set is never called and FirstInstance.IsFirst keeps its default of false.
            if (Process.GetProcessesByName(Process.GetCurrentProcess().ProcessName).Length <= 1)
            {
                FirstInstance.Set();
            }

            // Shown first so the splash is visible while theming and the Startup handlers run.
            ShowSplashScreen();

            // Hooked in every process, including those that never called FirstInstance.Set;
            // Release tolerates a null mutex there.
            Exit += new ExitEventHandler(CloseMutexHandler);

            SetTheme();

            base.OnStartup(e);
        }

        private static void ShowSplashScreen()
        {
            _Splash = new SplashScreen(FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).FileVersion);

            _Splash.Show();
        }

        /// <summary>
        /// Each call passes the same key as its first argument and a color looked up under its own
        /// resource key. The "as Color?" cast turns a missing resource, or one that is not a Color
        /// such as a brush, into null, which then becomes default(Color) with alpha, red, green and
        /// blue all zero.
        /// </summary>
        private static void SetTheme()
        {
            // These four calls take only the key and no color.
            Theming.SetVisual("BackgroundBrushValueOverall");
            Theming.SetNormalBrush("BackgroundBrushValueOverall");
            Theming.SetFontFamily("BackgroundBrushValueOverall");
            Theming.SetFontSize("BackgroundBrushValueOverall");

            Theming.SetSurface("BackgroundBrushValueOverall", Current.Resources["BackgroundBrushValueOverall"] as System.Windows.Media.Color? ?? default(System.Windows.Media.Color));

            Theming.SetDataBackground("BackgroundBrushValueOverall", Current.Resources["DataBackgroundBrushValueOverall"] as System.Windows.Media.Color? ?? default(System.Windows.Media.Color));
            Theming.SetControlBackground("BackgroundBrushValueOverall", Current.Resources["ControlBackgroundBrushValueOverall"] as System.Windows.Media.Color? ?? default(System.Windows.Media.Color));
            Theming.SetControlOuterBackground("BackgroundBrushValueOverall", Current.Resources["ControlOuterBackgroundBrushValueOverall"] as System.Windows.Media.Color? ?? default(System.Windows.Media.Color));

            Theming.SetItemText("BackgroundBrushValueOverall", Current.Resources["ItemTextBrushValueOverall"] as System.Windows.Media.Color? ?? default(System.Windows.Media.Color));
            Theming.SetErrorText("BackgroundBrushValueOverall", Current.Resources["ErrorTextBrushValueOverall"] as System.Windows.Media.Color? ?? default(System.Windows.Media.Color));
            Theming.SetPressedText("BackgroundBrushValueOverall", Current.Resources["PressedTextBrushValueOverall"] as System.Windows.Media.Color? ?? default(System.Windows.Media.Color));

            Theming.SetBackground("BackgroundBrushValueOverall", Current.Resources["BackgroundBrushValueBackground"] as System.Windows.Media.Color? ?? default(System.Windows.Media.Color));
            Theming.SetBackgroundControl("BackgroundBrushValueOverall", Current.Resources["BackgroundBrushValueControl"] as System.Windows.Media.Color? ?? default(System.Windows.Media.Color));
            Theming.SetInputBackground("BackgroundBrushValueOverall", Current.Resources["BackgroundBrushValueTextBox"] as System.Windows.Media.Color? ?? default(System.Windows.Media.Color));
            Theming.SetFocusBackground("BackgroundBrushValueOverall", Current.Resources["BackgroundBrushValueFocusBorder"] as System.Windows.Media.Color? ?? default(System.Windows.Media.Color));
            Theming.SetErrorBackground("BackgroundBrushValueOverall", Current.Resources["BackgroundBrushValueErrorBorder"] as System.Windows.Media.Color? ?? default(System.Windows.Media.Color));
            Theming.SetPressedBackground("BackgroundBrushValueOverall", Current.Resources["BackgroundBrushValuePressedBorder"] as System.Windows.Media.Color? ?? default(System.Windows.Media.Color));

            Theming.SetPrimaryBackground("BackgroundBrushValueOverall", Current.Resources["BackgroundBrushValuePrimary"] as System.Windows.Media.Color? ?? default(System.Windows.Media.Color));
            Theming.SetSelected("BackgroundBrushValueOverall", Current.Resources["BackgroundBrushValueSelected"] as System.Windows.Media.Color? ?? default(System.Windows.Media.Color));
            Theming.SetDisabled("BackgroundBrushValueOverall", Current.Resources["BackgroundBrushValueDisabled"] as System.Windows.Media.Color? ?? default(System.Windows.Media.Color));
            Theming.SetInactiveSelection("BackgroundBrushValueOverall", Current.Resources["BackgroundBrushValueInactiveSelection"] as System.Windows.Media.Color? ?? default(System.Windows.Media.Color));
            Theming.SetLine("BackgroundBrushValueOverall", Current.Resources["BackgroundBrushValueLine"] as System.Windows.Media.Color? ?? default(System.Windows.Media.Color));
            Theming.SetLight("BackgroundBrushValueOverall", Current.Resources["BackgroundBrushValueLight"] as System.Windows.Media.Color? ?? default(System.Windows.Media.Color));
            Theming.SetMediumDark("BackgroundBrushValueOverall", Current.Resources["BackgroundBrushValueMediumDark"] as System.Windows.Media.Color? ?? default(System.Windows.Media.Color));
            Theming.SetMedium("BackgroundBrushValueOverall", Current.Resources["BackgroundBrushValueMedium"] as System.Windows.Media.Color? ?? default(System.Windows.Media.Color));
            Theming.SetGrayLight("BackgroundBrushValueOverall", Current.Resources["BackgroundBrushValueGrayLight"] as System.Windows.Media.Color? ?? default(System.Windows.Media.Color));
            Theming.SetGray("BackgroundBrushValueOverall", Current.Resources["BackgroundBrushValueGray"] as System.Windows.Media.Color? ?? default(System.Windows.Media.Color));
            Theming.SetMediumLight("BackgroundBrushValueOverall", Current.Resources["BackgroundBrushValueMediumLight"] as System.Windows.Media.Color? ?? default(System.Windows.Media.Color));
            Theming.SetGrayDark("BackgroundBrushValueOverall", Current.Resources["BackgroundBrushValueGrayDark"] as System.Windows.Media.Color? ?? default(System.Windows.Media.Color));
            Theming.SetDark("BackgroundBrushValueOverall", Current.Resources["BackgroundBrushValueDark"] as System.Windows.Media.Color? ?? default(System.Windows.Media.Color));
            Theming.SetDarkest("BackgroundBrushValueOverall", Current.Resources["BackgroundBrushValueDarkest"] as System.Windows.Media.Color? ?? default(System.Windows.Media.Color));
            // The overall color is read under the same key that every call passes as its first
            // argument.
            Theming.SetBackgroundBrush("BackgroundBrushValueOverall", Current.Resources["BackgroundBrushValueOverall"] as System.Windows.Media.Color? ?? default(System.Windows.Media.Color));

            // The three color slots receive the indices 0, 1 and 2 rather than resource colors.
            Theming.SetFirstColor("BackgroundBrushValueOverall", 0);
            Theming.SetSecondColor("BackgroundBrushValueOverall", 1);
            Theming.SetThirdColor("BackgroundBrushValueOverall", 2);

            Theming.ShowColorPreview = false;
        }

        /// <summary>
        /// Runs on Exit; once no process holds a handle, the next FirstInstance.Set creates the
        /// mutex anew and reports itself first.
        /// </summary>
        private static void CloseMutexHandler(object sender, ExitEventArgs exitEventArgs)
        {
            FirstInstance.Release();
        }
    }
}
