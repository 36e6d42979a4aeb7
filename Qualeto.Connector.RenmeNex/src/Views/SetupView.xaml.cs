/*
 * Code-behind for the setup window. It wires SetupViewModel's saved and cancelled events to the
 * dialog result, and it restores and stores the window's size and position through
 * UserPreferences.
 */
using System.ComponentModel;
using System.Windows;
using Qualeto.Connector.RenmeNex.ViewModels;

namespace Qualeto.Connector.RenmeNex.Views
{
    public partial class SetupView
    {
        public SetupView(IConnectionServices connectionServices, RenmeNexConnectorSettings settings)
        {
            InitializeComponent();
            var vm = new SetupViewModel(this, connectionServices, settings);
            vm.SavedEvent += (o, args) => DialogResult = true;
            vm.CancelledEvent += (o, args) => DialogResult = false;
            DataContext = vm;
            LoadSettings();
        }

        private void LoadSettings()
        {
            var settings = new UserPreferences();
            // UserPreferences has already capped these values to the virtual screen and moved them
            // into view in its constructor.
            Height = settings.WindowHeight;
            Width = settings.WindowWidth;
            Top = settings.WindowTop;
            Left = settings.WindowLeft;
        }

        private void SaveSettings()
        {
            // Any exception while saving is swallowed, so a failed write never stops the window
            // from closing.
            try {
                // The constructor loads the stored values, and the initializer then overwrites
                // them with the current geometry. WindowState is set to Normal, so Save never
                // skips the write.
                var settings = new UserPreferences
                    {
                        WindowHeight = Height, WindowWidth = Width, WindowTop = Top, WindowLeft = Left,
                        WindowState = WindowState.Normal
                    };
                settings.Save();
            }
            catch
            {
                // ignored
            }
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            SaveSettings();
        }
    }
}
