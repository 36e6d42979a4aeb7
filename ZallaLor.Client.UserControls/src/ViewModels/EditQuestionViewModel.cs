/*
 * Edit-mode free-text question that reuses QuestionViewModel unchanged, passes its constructor
 * arguments straight to the base, and only directs focus to the TextBox named "AnswerBox" in the
 * attached view.
 */
using Caliburn.Micro;
using ZallaLor.Client.UserControls.Events;
using ZallaLor.Client.UserControls.Interfaces;
using ZallaLor.WebService.Json.Dto;
using System.Windows;
using System.Windows.Controls;

namespace ZallaLor.Client.UserControls.ViewModels;

public class EditQuestionViewModel : QuestionViewModel, IEditQuestionScreen
{
    public EditQuestionViewModel() { }

    public EditQuestionViewModel(IEventAggregator eventAggregator, JsonQuestion jsonQuestion, bool focused, int index) : base(
        eventAggregator, jsonQuestion, focused, index) { }

    protected override FrameworkElement GetFocusChild()
    {
        var control = ZallaLor.Client.Ui.Common.UiHelper.FindChild<TextBox>(View, "AnswerBox");
        return control;
    }
}
