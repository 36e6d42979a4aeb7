/*
 * Backs a question whose answer is a folder picked from a list fetched through a connector. The
 * main constructor stores the connector and its container, and builds a reload command. Reloading
 * empties the current list, clears the selection, and then fetches a fresh list synchronously,
 * replacing Folders with the returned collection. Picking a folder sets the question's Value to
 * the folder's path and starts a subfolder request on the container. Clearing the pick sets Value
 * to an empty string. Change notifications go through this class's own PropertyChanged event.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using Caliburn.Micro;
using Qualeto.Connectors;
using Qualeto.Types;
using Qualeto.Connector.RenmeNex.Models;
using ZallaLor.Client.UserControls.Helpers;
using ZallaLor.Client.UserControls.Interfaces;
using ZallaLor.Client.Ui.Common.ViewModels;
using System.Runtime.CompilerServices;
using System.Xml.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace ZallaLor.Client.UserControls.ViewModels
{
    public class DVFoldersViewModel : QuestionViewModel, IListQuestionScreen
    {
        private readonly IConnectorsContainer  _connectorsContainer;
        private readonly IConnector            _connector;

        public DVFoldersViewModel()
        {
        }

        private IConnectorsContainer Container
        {
            get { return _connectorsContainer; } 
        }
        
        private IConnector Connector
        {
            get { return _connector; }
        }

        /// <summary>
        /// connector is dereferenced for the base call before the body runs, so a null connector
        /// throws before any field is set.
        /// </summary>
        public DVFoldersViewModel(IEventAggregator eventAggregator, ThreadSafeObservableCollection<UserFolder> folders, bool focused, int index, 
            IConnector connector, IConnectorsContainer connectorsContainer)
            : base(eventAggregator, focused, index, connector.Settings)
        {
            SelectedFolder      = null;
            Folders             = folders;
            _connectorsContainer = connectorsContainer;
            _connector = connector;

            // The predicate compares with true, so both a null and a false IsOpen disable the
            // command.
            ReloadFoldersCommand = new RelayCommand(ReloadFolders, (o) => IsOpen == true);
        }

        /// <summary>
        /// Clears the existing collection in place before LoadFolders replaces the property with a
        /// new one, so anything still holding the old instance sees it empty. The null check covers
        /// Folders not yet being set.
        /// </summary>
        public void ReloadFolders(object obj)
        {
            ThreadSafeObservableCollection<UserFolder> result = Folders;
            if (result != null)
            {
                Folders.Clear();
            }

            SelectedFolder = null;
            LoadFolders();
        }

        private void LoadFolders()
        {
            try
            {
                // The connector settings are read as an XML document. Malformed text throws here
                // and ends in the catch block, so Folders is not replaced.
                XElement contentXml = XElement.Parse(Connector.Settings);
                // Takes the text of the first direct child element named "foldersource". If there is no
                // such element, the source passed on is null.
                string folderSource = contentXml.Elements().FirstOrDefault(x => x.Name == "foldersource")?.Value;

                string folder = "";

                // Runs the asynchronous fetch on the thread pool and blocks on Result until it
                // finishes. A fault from GetFolders arrives here wrapped in an AggregateException
                // and is handled by the catch below.
                object result = System.Threading.Tasks.Task.Run(async () =>
                {
                    return await Container.GetFolders(Connector, folder, folderSource);
                }).Result;
                
                // The result is cast rather than converted: a different type throws
                // InvalidCastException into the catch, while null sets Folders to null.
                Folders = (ThreadSafeObservableCollection<UserFolder>)result;
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                Notifier.ShowError(null, ex.Message);
            }
            finally
            {
                // Runs whether the load succeeds or fails, so the view gets the standard cursor
                // back either way.
                StandardCursor = true;
            }
        }

        public ThreadSafeObservableCollection<UserFolder> Folders
        {
            get => _folders; 
            set
            {
                _folders = value;
                OnPropertyChanged("Folders");
            }
        }

        public UserFolder SelectedFolder
        {
            get => _selectedFolder;
            set
            {
                _selectedFolder = value;
                OnPropertyChanged("SelectedFolder");

                // A cleared selection also clears the answer and starts no subfolder request.
                if (_selectedFolder == null)
                {
                    Value = "";
                    return;
                }

                _canCancellationTokenSource = new CancellationTokenSource();
                // The returned task is not awaited, so Value is set and the setter returns without
                // waiting for the subfolder request.
                Container.GetSubFoldersExAsync(Connector, _selectedFolder, _canCancellationTokenSource.Token);
                Value = SelectedFolder.Path; 
                OnPropertyChanged("SelectedFolder");
            }
        }

        public ICommand ReloadFoldersCommand { get; }

        /// <summary>
        /// Whether the folder list is open; null until the view says.
        /// </summary>
        public bool? IsOpen
        {
            get => _isOpen;
            set
            {
                _isOpen = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// False while folders load (the view shows a wait cursor), true again when they are in.
        /// </summary>
        public bool StandardCursor
        {
            get => _standardCursor;
            set
            {
                _standardCursor = value;
                OnPropertyChanged();
            }
        }

        private bool? _isOpen;
        private bool _standardCursor = true;

        private ThreadSafeObservableCollection<UserFolder> _folders;
        private UserFolder _selectedFolder;
        private CancellationTokenSource _canCancellationTokenSource;
        
        public string OkCaption { get { return Properties.Resources.OK; } }

        /// <summary>
        /// Overrides the base event so notifications raised here reach this class's subscribers.
        /// OnPropertyChanged takes the name from the calling member, while Folders and
        /// SelectedFolder pass theirs explicitly.
        /// </summary>
        public override event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();
    }
}
