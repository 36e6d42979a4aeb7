using System;
using ZallaLor.Client.Ui.Common.ViewModels;

namespace ZallaLor.Client.Ui.Common.Command
{
    /// <summary>
    /// A command that can always run its action.
    /// </summary>
    public class ActionCommand : RelayCommand
    {
        public ActionCommand(Action<object> action) : base(action)
        {
        }
    }
}
