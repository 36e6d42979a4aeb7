/*
 * Backs a settings page for editing a store of redaction expressions, each either a regular
 * expression or a literal phrase. The main constructor subscribes to the event aggregator and
 * wires six commands to private handlers. Initialise then casts the injected store into
 * AvailableExpressionStore, which the add and delete handlers change in place. Save calls the
 * store's own Save and then hands the store to the persistence object. The enable and disable
 * handlers maintain ExpressionItems, a list separate from the store's RedactionExpressions, and
 * testing a pattern sets Match, which also drives the border colour shown for the pattern.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Caliburn.Micro;
using ZallaLor.Client.UserControls.Helpers;
using ZallaLor.Client.Settings;
using ZallaLor.Client.Settings.Interfaces;
using ZallaLor.Client.UserControls.Interfaces;
using System;
using System.Collections.ObjectModel;
using System.Text.RegularExpressions;
using System.Windows.Media;
using ServiceStack;
using ZallaLor.Client.Ui.Common.ViewModels;

namespace ZallaLor.Client.UserControls.ViewModels
{
    public class ExpressionEditorViewModel : SettingsViewModelBase, IExpressionEditorScreen
    {
        public ExpressionEditorViewModel()
        {
        }

        public ExpressionEditorViewModel(IEventAggregator eventAggregator, IExpressionStore expressionStore, IPersistence<IExpressionStore> expressionStorePersistence) : base(eventAggregator)
        {
            eventAggregator.Subscribe(this);

            _expressionStore = expressionStore;
            _expressionStorePersistence = expressionStorePersistence;

            EnableItemsCommand = new RelayCommand((o) => EnableSelected(o));
            DisableItemsCommand = new RelayCommand((o) => DisableSelected(o));
            AddRegexCommand = new RelayCommand((o) => AddRegex(o));
            TestRegexCommand = new RelayCommand((o) => TestRegex(o));
            AddPhraseCommand = new RelayCommand((o) => AddPhrase(o));
            DeleteExpressionsCommand = new RelayCommand((o) => DeleteExpressions(o));
        }

        /// <summary>
        /// Always returns an empty array, whatever the store holds.
        /// </summary>
        protected override byte[] GetSettingsHash()
        {
            return Array.Empty<Byte>();
        }

        /// <summary>
        /// The store's Save runs before Persist, so persistence receives the store after its own
        /// save step.
        /// </summary>
        protected override void Save()
        {
            AvailableExpressionStore.Save();
            _expressionStorePersistence.Persist(AvailableExpressionStore);
        }
        
        protected override void Initialise()
        {
            // The injected interface is cast to the concrete type, so a store of another type
            // throws InvalidCastException here.
            AvailableExpressionStore = (ExpressionStore)_expressionStore;
            DisplayName = Properties.Resources.Expressions;
        }

        public ICommand EnableItemsCommand { get; }

        public ICommand DisableItemsCommand { get; }

        public ICommand AddRegexCommand { get; }

        public ICommand TestRegexCommand { get; }

        public ICommand AddPhraseCommand { get; }

        public ICommand DeleteExpressionsCommand { get; }

        public ExpressionStore AvailableExpressionStore
        {
            get => _availableExpressionStore;
            set
            {
                _availableExpressionStore = value;
                NotifyOfPropertyChange(() => AvailableExpressionStore);
            }
        }

        /// <summary>
        /// Setting this raises no change notification, unlike the other settable properties.
        /// </summary>
        public string TemplateName
        {
            get { return _templateName; }
            set
            {
                _templateName = value;
            }
        }

        public ObservableCollection<ExpressionItem> ExpressionItems
        {
            get => _expressionItems;
            set
            {
                _expressionItems = value;
                NotifyOfPropertyChange(() => ExpressionItems);
            }
        }

        public string RegexPatternString
        {
            get => _regexPatternString;
            set
            {
                _regexPatternString = value;
                NotifyOfPropertyChange(() => RegexPatternString);
            }
        }

        public string RegexTestString
        {
            get => _regexTestString;
            set
            {
                _regexTestString = value;
                NotifyOfPropertyChange(() => RegexTestString);
            }
        }

        public string RegexDescriptionString
        {
            get => _regexDescriptionString;
            set
            {
                _regexDescriptionString = value;
                NotifyOfPropertyChange(() => RegexDescriptionString);
            }
        }

        public string PhraseString
        {
            get => _phraseString;
            set
            {
                _phraseString = value;
                NotifyOfPropertyChange(() => PhraseString);
            }
        }

        /// <summary>
        /// Also notifies RegexBorderBrush, which is computed from Match and has no setter of its
        /// own to raise a notification.
        /// </summary>
        public bool Match
        {
            get => _match;
            set
            {
                _match = value;
                NotifyOfPropertyChange(() => Match);
                NotifyOfPropertyChange(() => RegexBorderBrush);
            }
        }

        /// <summary>
        /// Lime when the last test matched and red otherwise, including before any test, since
        /// Match starts false.
        /// </summary>
        public SolidColorBrush RegexBorderBrush => Match ? Brushes.Lime : Brushes.Red;

        public string AddRegexCaption => Properties.Resources.AddRegex;
        public string EnterRegexCaption => Properties.Resources.EnterRegex;
        public string DescriptionCaption => Properties.Resources.Description;
        public string TestRegexCaption => Properties.Resources.TestRegex;
        public string TestCaption => Properties.Resources.Test;
        public string AddCaption => Properties.Resources.Add;
        public string AddPhraseCaption => Properties.Resources.AddPhrase;
        public string EnterPhraseCaption => Properties.Resources.Enterphrase;
        public string AvailableExpressionsCaption => Properties.Resources.AvailableExpressions;
        public string EnableCaption => Properties.Resources.Enable;
        public string DisableCaption => Properties.Resources.Disable;
        public string EnabledExpressionsCaption => Properties.Resources.EnabledExpressions;
        public string DeleteCaption => Properties.Resources.Delete;
        public string DeleteExpressionsCaption => Properties.Resources.DeleteExpressions;
        public string IsRegexCaption => Properties.Resources.IsRegex;
        public string ContentCaption => Properties.Resources.Content;

        private void TestRegex(object o)
        {
            // With no pattern the method returns and Match keeps its previous value.
            if (RegexPatternString.IsNullOrEmpty())
            {
                return;
            }

            try
            {
                // A null or empty test text is matched as an empty string. For example, pattern ^a
                // against abc succeeds and Match becomes true; against an empty text it fails and
                // the error is shown.
                Match = Regex.Match(!RegexTestString.IsNullOrEmpty() ? RegexTestString : string.Empty, RegexPatternString).Success;
                if (Match == false)
                {
                    Notifier.ShowError(Properties.Resources.ExpressionEditorPAttern, "");
                    return;
                }
                Match = true;
            }
            catch (Exception ex)
            {
                // An invalid pattern makes Regex.Match throw. The test then counts as failed, and
                // the exception message is put into the shown error.
                Match = false;
                Logger.Error(ex);
                Notifier.ShowError(Properties.Resources.ExpressionEditorPAttern, string.Format(Properties.Resources.TestPatternInvalid0, ex.Message));
            }
        }

        private void DeleteExpressions(object obj)
        {
            // Acts only when the argument is an ObservableCollection<object>, such as a bound
            // selection; any other argument does nothing.
            if (obj is ObservableCollection<object> expressions)
            {
                if (expressions.Count <= 0)
                {
                    return;
                }


                // move selected items to a temporary collection
                ObservableCollection<ExpressionItem> itemsToCopy = new ObservableCollection<ExpressionItem>();
                // Copying first means the removal loop walks a list this method owns, so removals
                // from the store cannot change the collection being enumerated even if the passed
                // selection follows the store. Each element must be an ExpressionItem, or the cast
                // throws.
                foreach (object item in expressions)
                {
                    itemsToCopy.Add((ExpressionItem)item);
                }

                foreach (ExpressionItem selectedItem in itemsToCopy)
                {
                    // Removal is from the store's RedactionExpressions only; ExpressionItems is
                    // left untouched.
                    AvailableExpressionStore.RedactionExpressions.Remove(selectedItem);
                }

                itemsToCopy.Clear();
            }
        }

        private void AddRegex(object o)
        {
            if (RegexPatternString.IsNullOrEmpty())
            {
                return;
            }

            // A duplicate here is a regex entry with the same content and the same description, so
            // the same pattern with a different description is still added. If
            // AvailableExpressionStore is null, the null-conditional makes this check false and
            // the add below is skipped as well.
            if (AvailableExpressionStore?.RedactionExpressions.Where(x => x.IsRegex == true && x.Content == RegexPatternString && x.Description == RegexDescriptionString).FirstOrDefault() != null)
            {
                Notifier.ShowError(Properties.Resources.ExpressionEditorDuplicate, Properties.Resources.ExpressionEditorDuplicateDesc);
                return;
            }

            ExpressionItem expressionItem = new ExpressionItem()
            {
                IsRegex = true,
                Description = RegexDescriptionString,
                Content = RegexPatternString,
            };

            AvailableExpressionStore?.RedactionExpressions.Add(expressionItem);
        }

        private void AddPhrase(object o)
        {
            if (PhraseString.IsNullOrEmpty())
            {
                return;
            }

            // For phrases, only the content is compared against non-regex entries. This path
            // dereferences AvailableExpressionStore directly, so it expects Initialise to have
            // run.
            if (AvailableExpressionStore.RedactionExpressions.Where(x => x.IsRegex == false && x.Content == PhraseString).FirstOrDefault() != null)
            {
                Notifier.ShowError(Properties.Resources.ExpressionEditorDuplicate, Properties.Resources.ExpressionEditorDuplicateDesc);
                return;
            }

            // The phrase serves as its own description.
            ExpressionItem expressionItem = new ExpressionItem()
            {
                Content = PhraseString,
                Description = PhraseString,
                IsRegex = false,
            };

            AvailableExpressionStore.RedactionExpressions.Add(expressionItem);
        }

        private void EnableSelected(object o)
        {
            if (o is ObservableCollection<object> selectedExpressions)
            {
                if (selectedExpressions.Count <= 0)
                {
                    return;
                }


                // ExpressionItems is created on the first enable or disable with a non-empty
                // selection.
                if (ExpressionItems == null)
                {
                    ExpressionItems = new ObservableCollection<ExpressionItem>();
                }

                foreach (object obj in selectedExpressions)
                {
                    ExpressionItem currentExpression = (ExpressionItem)obj;

                    // Contains keeps the list free of duplicates: enabling A and B while
                    // ExpressionItems holds B leaves B then A.
                    if (!ExpressionItems.Contains(currentExpression))
                    {
                        ExpressionItems.Add(currentExpression);
                    }
                }
            }
        }

        private void DisableSelected(object o)
        {
            if (o is ObservableCollection<object> selectedExpressions)
            {
                if (selectedExpressions.Count <= 0)
                {
                    return;
                }


                if (ExpressionItems == null)
                {
                    ExpressionItems = new ObservableCollection<ExpressionItem>();
                }

                // move selected items to a temporary collection
                ObservableCollection<ExpressionItem> itemsToCopy = new ObservableCollection<ExpressionItem>();
                // Copied before removing for the same reason as in DeleteExpressions.
                foreach (object item in selectedExpressions)
                {
                    itemsToCopy.Add((ExpressionItem)item);
                }

                foreach (ExpressionItem selectedItem in itemsToCopy)
                {
                    // Items not in ExpressionItems are skipped by Remove without error.
                    ExpressionItems.Remove(selectedItem);
                }

                itemsToCopy.Clear();
            }
        }

        private ExpressionStore _availableExpressionStore;
        private string _templateName;
        private ObservableCollection<ExpressionItem> _expressionItems;
        private string _regexPatternString;
        private string _regexTestString;
        private string _regexDescriptionString;
        private string _phraseString;
        private bool _match;

        private IPersistence<IExpressionStore> _expressionStorePersistence;
        /// <summary>
        /// Held from construction until Initialise casts it into AvailableExpressionStore, which
        /// Save then passes to the persistence object.
        /// </summary>
        private IExpressionStore _expressionStore;

        private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();
    }
}
