/*
 * Backs a question whose answer is a folder picked from a tree. Opening the browser or pressing
 * reload fills BrowseFolders through BrowseHelper, and choosing a tree item writes its FullName
 * into Value. A load uses one of three BrowseHelper calls: picklist folders for BrowseList
 * questions, the file system when the connector name matches UncConnectorName, or a connector
 * browse fed with earlier answers gathered through a GetAnsweredQuestionsEvent. A filled list is
 * not reloaded until ReloadFolders clears it. Messages from questions with a lower Index set
 * IsEnabled according to whether this question is active.
 */
using ZallaLor.Client.Networking.Interfaces;
using ZallaLor.Client.UserControls.Events;
using ZallaLor.Client.UserControls.Helpers;
using ZallaLor.Client.UserControls.Interfaces;
using Caliburn.Micro;
using ZallaLor.WebService.Json.Dto;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Windows.Input;
using NLog;
using ZallaLor.Common;
using ZallaLor.Client.Ui.Common.ViewModels;

namespace ZallaLor.Client.UserControls.ViewModels
{
    public class BrowseQuestionViewModel : ListQuestionViewModel, IBrowseQuestionScreen
    {
        private const string UncConnectorName = "";

        private static readonly NLog.Logger Logger = LogManager.GetCurrentClassLogger();

        public BrowseQuestionViewModel()
        {
        }

        public BrowseQuestionViewModel(IEventAggregator eventAggregator, JsonQuestion jsonQuestion, bool focused, int index, IWebService webService, NetworkCredential _networkCredential = null)
            : base(eventAggregator, jsonQuestion, focused, index, webService)
        {
            // The helper is built once, with this question's template and picklist guids and the
            // optional credential, and serves every load.
            _browseHelper = new BrowseHelper(webService, eventAggregator, jsonQuestion.TemplateGuid, jsonQuestion.PicklistGuid, _networkCredential);

            BrowseOpenedCommand = new RelayCommand(BrowseOpened);
            // Reload is offered only while the question is not active, as CanReloadFolders
            // decides.
            ReloadFoldersCommand = new RelayCommand(ReloadFolders, CanReloadFolders);
            // The question starts unanswered; Value only gets a path once a tree item is selected.
            Value = null;
        }

        private void BrowseOpened(object obj)
        {
            // Opening the browser again after a load costs nothing, because the loaders return at
            // once while BrowseFolders has items.
            LoadFolders();
        }

        private readonly BindableCollection<BrowseTreeViewItem> _browseFolders = new BindableCollection<BrowseTreeViewItem>();

        public BindableCollection<BrowseTreeViewItem> BrowseFolders { get => _browseFolders; }

        private readonly BrowseHelper _browseHelper;
        private BrowseTreeViewItem _selectedBrowseTreeViewItem;

        public BrowseTreeViewItem SelectedBrowseTreeViewItem
        {
            get => _selectedBrowseTreeViewItem;
            set
            {
                // Reselecting the same item does nothing, so Value is not rewritten and the item's
                // Browse is not called again.
                if (_selectedBrowseTreeViewItem == value)
                {
                    return;
                }

                _selectedBrowseTreeViewItem = value;

                NotifyOfPropertyChange(() => SelectedBrowseTreeViewItem);

                // Clearing the selection also clears the answer, since FullName is read through a
                // null-conditional.
                Value = _selectedBrowseTreeViewItem?.FullName;

                _selectedBrowseTreeViewItem?.Browse();
            }
        }

        public ICommand BrowseOpenedCommand { get; set; }

        public ICommand ReloadFoldersCommand { get; set; }

        public void ReloadFolders(object obj)
        {
            BrowseFolders.Clear();

            // Clearing the selection first empties Value, so no path from the old tree stays as
            // the answer while the new one loads.
            SelectedBrowseTreeViewItem = null;

            LoadFolders();
        }

        /// <summary>
        /// Because this is async void, errors cannot reach the caller. They are logged to both
        /// loggers here, and IsBusy is reset in finally whatever happens.
        /// </summary>
        private async void LoadFolders()
        {
            IsBusy = true;

            try
            {
                if (JsonQuestion.PlQuestionType == JsonQuestion.QuestionType.BrowseList)
                {
                    await BrowsePicklistFolder();
                }
                else
                {
                    await BrowseFolder();
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message);
                Logger2.LogError(ErrorContext.Current, ex.Message, null, null);
            }
            finally
            {
                IsBusy = false;
            }
        }

        private async Task BrowseFolder()
        {
            if (BrowseFolders.Any())
            {
                return;
            }

            // The web service's current folder is preferred when it has a non-empty path,
            // otherwise the question's Default is used. For example, a current folder whose Path
            // is null falls back to Default.
            var picklistPath = WebService.CurrentFolder != null && !string.IsNullOrEmpty(WebService.CurrentFolder.Path) ? WebService.CurrentFolder.Path : JsonQuestion.Default;
            var eventToFire = new GetAnsweredQuestionsEvent(JsonQuestion.PicklistGuid);

            // Answers is read only after this publish has been awaited, so whatever subscribers
            // set on the event reaches Browse.
            await EventAggregator.PublishOnUIThreadAsync(eventToFire);

            // The root item carries the start path in two slots and is used only by the
            // file-system branch.
            BrowseTreeViewItem root = new BrowseTreeViewItem(null, null, null, null, null, picklistPath, picklistPath, null);
            IEnumerable<BrowseTreeViewItem> folders;

            if (string.Equals(JsonQuestion.ConnectorName, UncConnectorName))
            {
                folders = await _browseHelper.BrowseFileSystem(root, picklistPath);
            }
            else
            {
                folders = await _browseHelper.Browse(null, picklistPath, eventToFire.Answers);
            }

            PopulateFolders(folders);
        }

        private async Task BrowsePicklistFolder()
        {
            if (BrowseFolders.Any())
            {
                return;
            }

            var folders = await _browseHelper.BrowsePicklistFolder(null, null);

            PopulateFolders(folders);
        }

        private void PopulateFolders(IEnumerable<BrowseTreeViewItem> folders)
        {
            // This is checked again after the await. If another load finished in the meantime, its
            // items are kept and these are dropped rather than appended.
            if (BrowseFolders.Any())
            {
                return;
            }

            BrowseFolders.Clear();
            BrowseFolders.AddRange(folders);
        }

        public override void Handle(PicklistValueSelected message)
        {
            // IndexOf returns 0 when this question's picklist guid starts with the sender's,
            // ignoring case. With our guid AB12, a sender's ab gives 0 and the message is ignored.
            // A sender's cd gives -1, and the state then changes if the sender's Index is lower.
            if (JsonQuestion.PicklistGuid.IndexOf(message.PicklistGuid, StringComparison.OrdinalIgnoreCase) != 0 && message.Index < Index)
            {
                // The question is enabled only when it is not active, so a change earlier in the
                // list locks it while it is active.
                IsEnabled = IsActive == false;
            }
        }

        public override void Handle(ReloadPickList message)
        {
            // A reload from any lower Index applies the same rule, without the picklist check.
            if (message.Index < Index)
            {
                IsEnabled = IsActive == false;
            }
        }

        private bool CanReloadFolders(object o) => IsActive == false;

        private bool _isEnabled = true;

        /// <summary>
        /// Whether the folder can be chosen; an earlier question's change turns it off while the question is active.
        /// </summary>
        public bool IsEnabled
        {
            get => _isEnabled;
            set
            {
                _isEnabled = value;
                NotifyOfPropertyChange(() => IsEnabled);
            }
        }

        public string OkCaption { get => ZallaLor_Resources.Confirm; }
        public string ReloadFoldersTooltip { get => ZallaLor_Resources.ReloadFoldersToolTip; }
        public string ReloadFoldersCaption { get => ZallaLor_Resources.ReloadFoldersCaption; }
    }
}
