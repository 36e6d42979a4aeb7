using Caliburn.Micro;
using Qualeto.Connector.RenmeNex.Api.Classes.Models.Repository_API;
using Qualeto.Question.Models;
using Xunit;
using ZallaLor.Client.UserControls.Interfaces;
using ZallaLor.Client.UserControls.ViewModels;

namespace ZallaLor.Client.UserControls.Tests
{
    // The questions panel lets answers be sent (CanSubmit) when every question passes. A question built from a
    // repository property definition (a connector's metadata) has no pattern or minimum length: only its required
    // rule decides. The panel's other question kinds hold WPF types and don't load under Mono.
    public class QuestionsTests
    {
        [Fact]
        public void PropertyDefinitionQuestionCanBeSentOnceAnswered()
        {
            var title = ConnectorQuestionViewModel.GetInstance(new EventAggregator(), new PropertyDefinition { Name = "Title", Title = "Title", IsMandatory = true }, false, 0, "<Settings />");
            var questions = new IQuestionScreen[] { title };
            Assert.False(questions.CanSubmit());

            title.Value = "Invoice";
            Assert.True(questions.CanSubmit());

            var noSettings = ConnectorQuestionViewModel.GetInstance(new EventAggregator(), new PropertyDefinition { Name = "Code", Title = "Code", IsMandatory = true }, false, 1, null);
            Assert.False(new IQuestionScreen[] { noSettings }.CanSubmit());
        }

        [Fact]
        public void ConnectorQuestionIsMadeWithASavedValueThatFailsItsPattern()
        {
            var code = ConnectorQuestionViewModel.GetInstance(new EventAggregator(),
                new ConnectorQuestion { TagName = "Code", Title = "Code", RegExp = @"^\d+$", MetaDataValue = "abc" }, false, 0);

            Assert.Equal("abc", code.Value);
        }
    }
}
