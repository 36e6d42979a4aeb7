using System;
using ZallaLor.Client.Ui.Common.ViewModels;

namespace ZallaLor.Client.Ui.Common
{
    /// <summary>
    /// The relay command under the name the settings and toolbox view models use.
    /// </summary>
    public class DelegateCommand : RelayCommand
    {
        public DelegateCommand(Action<object> execute) : base(execute)
        {
        }

        public DelegateCommand(Action<object> execute, Predicate<object> canExecute) : base(execute, canExecute)
        {
        }
    }
}
