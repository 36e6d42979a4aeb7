/*
 * Edit-mode picklist question that keeps all loading, selection and event handling from
 * ListQuestionViewModel and only decides which control gets focus: the RadComboBox in the view
 * named after PicklistValues.
 */
using Caliburn.Micro;
using ZallaLor.Client.UserControls.Interfaces;
using ZallaLor.Client.Networking.Interfaces;
using ZallaLor.WebService.Json.Dto;
using System.Windows;
using Telerik.Windows.Controls;
using ZallaLor.Client.Ui.Common;

namespace ZallaLor.Client.UserControls.ViewModels;

public class EditListQuestionViewModel : ListQuestionViewModel, IEditListQuestionScreen
{
    public EditListQuestionViewModel() { }

    public EditListQuestionViewModel(IEventAggregator eventAggregator, JsonQuestion jsonQuestion, bool focused, int index, IWebService webService) : base(
        eventAggregator, jsonQuestion, focused, index, webService) { }

    protected override FrameworkElement GetFocusChild()
    {
        return UiHelper.FindChild<RadComboBox>(View, nameof(PicklistValues));
    }
}
