/*
 * Backs a question answered from a picklist fetched through the web service, storing the chosen
 * item's Value as the question's answer. Each fetch first publishes a GetAnsweredQuestionsEvent on
 * the UI thread, then sends that event's Answers with the request. Closing the list publishes
 * PicklistValueSelected. A later question (higher Index) with another picklist then clears its
 * choice, and a ReloadPickList message from an earlier question makes it fetch again.
 */
using Caliburn.Micro;
using Newtonsoft.Json;
using ZallaLor.Client.Networking.Interfaces;
using ZallaLor.Client.UserControls.Events;
using ZallaLor.Client.UserControls.Interfaces;
using ZallaLor.WebService.Json.Dto;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using ZallaLor.Client.Ui.Common;
using ZallaLor.Client.Ui.Common.ViewModels;
using Telerik.Windows.Controls;

namespace ZallaLor.Client.UserControls.ViewModels;

public class ListQuestionViewModel : QuestionViewModel, IHandle<PicklistValueSelected>, IHandle<ReloadPickList>,
                                     IListQuestionScreen
{
    protected readonly IWebService WebService;

    private int _selectedPicklistIndex;

    public ListQuestionViewModel() { }

    /// <summary>
    /// Subscribes to picklist events, starts with no selection (-1) and starts the first fetch
    /// without awaiting it; that fetch runs as a reload, so its failures stay silent.
    /// </summary>
    public ListQuestionViewModel(IEventAggregator eventAggregator, JsonQuestion jsonQuestion, bool focused, int index,
        IWebService webService) : base(eventAggregator, jsonQuestion, focused, index)
    {
        eventAggregator.Subscribe(this);
        WebService = webService;
        PicklistOpenedCommand = new RelayCommand(PicklistOpened);
        PicklistClosedCommand = new RelayCommand(PicklistClosed);
        _selectedPicklistIndex = -1;
        _ = ReloadPickList();
    }

    public ListQuestionViewModel(IEventAggregator eventAggregator, bool focused, int index, string settings) : base(
        eventAggregator, focused, index, settings)
    {
        eventAggregator.Subscribe(this);
    }

    public int SelectedPicklistIndex
    {
        get => _selectedPicklistIndex;
        set
        {
            if (_selectedPicklistIndex == value)
            {
                return;
            }

            // Writes the answer before storing the index: -1 clears it to null, any other value
            // reads that entry's Value, so an index past the list throws before the field changes.
            SelectedPicklistValue = value > -1 ? PicklistValues[value].Value : null;

            _selectedPicklistIndex = value;
            NotifyOfPropertyChange(() => SelectedPicklistIndex);
        }
    }

    public BindableCollection<KeyValuePair<string, string>> PicklistValues { get; } = [];

    /// <summary>
    /// The value of the chosen picklist item: the question's answer.
    /// </summary>
    public string SelectedPicklistValue
    {
        get => Value;
        set => Value = value;
    }

    /// <summary>
    /// True while the picklist is being fetched again.
    /// </summary>
    public bool CurrentlyReloading { get; set; }

    public ICommand PicklistOpenedCommand { get; }
    public ICommand PicklistClosedCommand { get; }

    protected override FrameworkElement GetFocusChild()
    {
        return ZallaLor.Client.Ui.Common.UiHelper.FindChild<RadComboBox>(View, "PicklistValues");
    }

    public virtual void Handle(PicklistValueSelected message)
    {
        // Ignores selections made in a list with the same picklist GUID; two null GUIDs count as
        // equal.
        if (string.Compare(JsonQuestion?.PicklistGuid, message.PicklistGuid, StringComparison.Ordinal) == 0)
        {
            return;
        }

        // Only questions placed before this one can reset it: a message with Index 1 reaches the
        // question at Index 3, one with Index 3 or 5 does not.
        if (message.Index >= Index)
        {
            return;
        }

        // A single item is kept, since every fetch selects it automatically.
        if (PicklistValues.Count == 1)
        {
            return;
        }

        // Reset selected picklist index because the parent
        // has changed
        SelectedPicklistIndex = -1;
    }

    private void PicklistClosed(object obj)
    {
        NotifyOfPropertyChange(() => RequiredVisible);
        SendPicklistValueSelected();
    }

    private void SendPicklistValueSelected()
    {
        _ = EventAggregator.PublishOnBackgroundThreadAsync(
            new ZallaLor.Client.UserControls.Events.PicklistValueSelected(JsonQuestion?.PicklistGuid, Index));
    }

    private async void PicklistOpened(object obj)
    {
        // Awaiting the UI-thread publish lets every handler run before Answers is read for the
        // request.
        var e = new GetAnsweredQuestionsEvent(JsonQuestion?.PicklistGuid);
        await EventAggregator.PublishOnUIThreadAsync(e);
        await GetPicklistValues(JsonQuestion?.PicklistGuid, e.Answers);
    }

    private async Task GetPicklistValues(string picklistGuid, IDictionary<string, string> answers, bool isReload = false)
    {
        try
        {
            var response = await WebService.GetPicklistItemsAsync(JsonQuestion?.TemplateGuid, picklistGuid, answers);

            // A missing response or item list warns the user only on a fetch started by opening
            // the list; execution goes on, and LoadPicklistItems(null) empties the list.
            if (response?.Items == null)
            {
                CurrentlyReloading = false;
                if (!isReload)
                {
                    MessageBox.Show(ControlResources.Errors.QuestionLoadPickListError, ControlResources.Errors.QuestionLoadPickListCaption);
                }
            }

            LoadPicklistItems(response?.Items);
        }
        catch (Exception ex)
        {
            // Reload failures are swallowed; only fetches started by opening the list report
            // errors.
            if (!isReload)
            {
                EventAggregator.HandleViewModelException(nameof(ListQuestionViewModel), ex);
            }
        }
        finally
        {
            if (PicklistValues.Count == 1)
            {
                SelectedPicklistIndex = 0;
                // Set explicitly because the index setter returns early when the index is already
                // 0, which would leave the answer unchanged.
                SelectedPicklistValue = PicklistValues[0].Value;
            }

            CurrentlyReloading = false;
        }
    }

    private void LoadPicklistItems(IReadOnlyList<JsonPicklistItem> items)
    {
        if (items != null && PicklistValues != null &&
            items.Count == PicklistValues.Count)
        {
            // Despite its name, the flag is true when any pair differs; an equal-length list with
            // every pair matching returns early, so the bound items stay untouched. For example,
            // [(a,1),(b,2)] is kept against the same items but rebuilt against [(a,1),(c,3)].
            var identical = PicklistValues
                .Where((t, i) => t.Key != items[i].Key ||
                                 t.Value != items[i].Value).Any();
            if (!identical)
            {
                return;
            }
        }

        PicklistValues?.Clear();
        if (items == null)
        {
            return;
        }

        foreach (var item in items)
        {
            PicklistValues?.Add(new KeyValuePair<string, string>(item.Key, item.Value));
        }
    }

    public async virtual void Handle(Events.ReloadPickList message)
    {
        // Reloads only for messages sent by an earlier question, using the same index rule as the
        // selection handler.
        if (message.Index >= Index)
        {
            return;
        }

        await ReloadPickList();
    }

    public async Task ReloadPickList()
    {
        if (JsonQuestion?.PicklistGuid == null)
        {
            return;
        }

        var e = new GetAnsweredQuestionsEvent(JsonQuestion.PicklistGuid);
        await EventAggregator.PublishOnUIThreadAsync(e);
        await GetPicklistValues(JsonQuestion.PicklistGuid, e.Answers, true);
    }
}
