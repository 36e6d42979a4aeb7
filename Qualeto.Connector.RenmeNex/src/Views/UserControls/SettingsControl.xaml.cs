/*
 * Code-behind for the settings control. It builds a SettingsControlViewModel, forwards the view
 * model's saved event, raises a cancelled event from the cancel button, and disables OK while the
 * edited text box has a validation error.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Qualeto.Connector.RenmeNex.Api.Interfaces;
using Qualeto.Connector.RenmeNex.ViewModels;

namespace Qualeto.Connector.RenmeNex.Views.UserControls
{
    public partial class SettingsControl
    {
        /// <summary>
        /// Stays null when the parameterless constructor is used, which is why the cancel handler
        /// uses null-conditional access.
        /// </summary>
        private readonly SettingsControlViewModel _controlViewModel;

        public event Action<object, EventArgs> SavedEvent;
        public event Action<object, EventArgs> CancelledEvent;

        public SettingsControl()
        {
            InitializeComponent();
        }

        public SettingsControl(Window owner, IConnection connection, RenmeNexConnectorSettings settings) : this()
        {
            _controlViewModel = new SettingsControlViewModel(owner, connection, settings);
            _controlViewModel.SavedEvent += ControlViewModelOnSavedEvent;
            DataContext = _controlViewModel;
        }

        private void ControlViewModelOnSavedEvent(object sender, EventArgs args)
        {
            // Passes the view model's sender on unchanged, unlike CancelledEvent, which sends this
            // control.
            SavedEvent?.Invoke(sender, args);
        }

        private void BtnCancelClick(object sender, MouseButtonEventArgs e)
        {
            // While busy, a click cancels the running operation and returns without raising
            // CancelledEvent or marking the event handled.
            if (_controlViewModel?.IsBusy ?? false)
            {
                _controlViewModel?.Cancel();
                return;
            }

            CancelledEvent?.Invoke(this, EventArgs.Empty);
            e.Handled = true;
        }

        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            var textbox = sender as TextBox;
            // Checks only the text box that raised the event, so the OK button reflects the
            // validation state of the most recently edited box.
            btn_OK.IsEnabled = !Validation.GetHasError(textbox);
        }
    }
}
