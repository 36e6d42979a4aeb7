/*
 * Adapts delegates to WPF's ICommand: Execute runs the required action and CanExecute asks the
 * optional predicate. The class never raises CanExecuteChanged itself; its handlers ride on
 * CommandManager.RequerySuggested instead.
 */
using System;
using System.Windows.Input;

namespace ZallaLor.Client.Ui.Common.ViewModels
{
    public class RelayCommand : ICommand
    {
        private readonly Action<object> _execute;

        private readonly Predicate<object> _canExecute;

        public RelayCommand(Action<object> execute) : this(execute, null)
        {
        }

        public RelayCommand(Action<object> execute, Predicate<object> canExecute)
        {
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
            _canExecute = canExecute;
        }

        public bool CanExecute(object parameter)
        {
            // With no predicate the null-conditional yields null and ?? turns it into true, so the
            // command is always enabled.
            return _canExecute?.Invoke(parameter) ?? true;
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public void Execute(object parameter)
        {
            _execute(parameter);
        }
    }
}
