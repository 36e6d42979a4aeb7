/*
 * Shared base for picker dialogs that run a long operation behind a busy indicator.
 * ExecuteDmsAction sets the busy text and flag, runs the action on the thread pool and then, back
 * on the caller's synchronization context, clears the busy flag. It reports a cancel or a failure
 * to the user as an alert. It must be called from a thread that has a synchronization context,
 * because the continuation is scheduled there.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Qualeto.Connector.RenmeNex.Helpers;
using Qualeto.Connector.RenmeNex.Properties;
using ZallaLor.Client.Ui.Common;
using ZallaLor.Client.Ui.Common.ViewModels;

namespace Qualeto.Connector.RenmeNex.ViewModels
{
    public class PicklistViewModelBase : ViewModelBase
    {
        public PicklistViewModelBase() : base(null)
        {
        }

        public PicklistViewModelBase(Window owner) : base(owner)
        {
        }

        protected Task ExecuteDmsAction(Func<CancellationToken, Task> action, string busyContent, CancellationToken token)
        {
            IsBusyContent = busyContent;
            IsBusy = true;
            // The returned task is the continuation, which finishes normally even when the action
            // failed or was cancelled, so callers never see the action's exceptions.
            return Task.Run(async () =>
            {
                await action.Invoke(token);
            }, token).ContinueWith(result =>
            {
                IsBusy = false;
                // Canceled arises when the action throws OperationCanceledException for this
                // token, or when the token is already cancelled before Task.Run starts.
                if (result.Status == TaskStatus.Canceled)
                {
                    TelerikWindowManager.Alert("RenmeNex", Resources.OperationWasCancelled, null,
                        Resources.OkButtonLabel);
                }
                else if(result.IsFaulted && result.Exception!=null)
                {
                    TelerikWindowManager.Alert("RenmeNex", ExceptionHelper.GetExceptionMessage(result.Exception), null,
                        Resources.OkButtonLabel);
                }
            }, TaskScheduler.FromCurrentSynchronizationContext());
        }

        private bool _isBusy;

        public bool IsBusy
        {
            get => _isBusy;
            set
            {
                SetNotifyingProperty(() => IsBusy, ref _isBusy, value);
                // Makes WPF re-query CanExecute on commands, so buttons bound to them update as
                // soon as the busy state changes.
                CommandManager.InvalidateRequerySuggested();
            }

        }

        private string _isBusyContent;
        public string IsBusyContent
        {
            get => _isBusyContent;
            set
            {
                SetNotifyingProperty(() => IsBusyContent, ref _isBusyContent, value);
            }
        }
    }
}
