using Caliburn.Micro;
using Qualeto.Connector.RenmeNex.Models;
using Qualeto.Connectors;
using Qualeto.Question.Models;
using Qualeto.Types;
using ZallaLor.Client.Networking.Interfaces;
using ZallaLor.Client.UserControls.Interfaces;
using ZallaLor.WebService.Json.Dto;
using PropertyDefinition = Qualeto.Connector.RenmeNex.Api.Classes.Models.Repository_API.PropertyDefinition;

namespace ZallaLor.Client.UserControls.ViewModels
{
    /// <summary>
    /// A question a connector asks (its own question or a metadata property of the repository), answered in a
    /// text box; GetInstance also gives the connector's list and folder questions their view models.
    /// </summary>
    public class ConnectorQuestionViewModel : QuestionViewModel, IEditQuestionScreen
    {
        public ConnectorQuestionViewModel(IEventAggregator eventAggregator, ConnectorQuestion connectorQuestion, bool focused, int index)
            : base(eventAggregator, connectorQuestion, focused, index)
        {
        }

        public ConnectorQuestionViewModel(IEventAggregator eventAggregator, PropertyDefinition propertyDefinition, bool focused, int index, string settings)
            : base(eventAggregator, propertyDefinition, focused, index, settings)
        {
        }

        /// <summary>
        /// A connector list question fetches its choices like any picklist question.
        /// </summary>
        public static QuestionViewModel GetInstance(IEventAggregator eventAggregator, JsonQuestion jsonQuestion, bool focused, int index, IWebService webService, string connectorSource)
        {
            return new ListQuestionViewModel(eventAggregator, jsonQuestion, focused, index, webService);
        }

        public static QuestionViewModel GetInstance(IEventAggregator eventAggregator, ConnectorQuestion connectorQuestion, bool focused, int index)
        {
            return new ConnectorQuestionViewModel(eventAggregator, connectorQuestion, focused, index);
        }

        public static QuestionViewModel GetInstance(IEventAggregator eventAggregator, PropertyDefinition propertyDefinition, bool focused, int index, string settings)
        {
            return new ConnectorQuestionViewModel(eventAggregator, propertyDefinition, focused, index, settings);
        }

        /// <summary>
        /// The connector's folder tree, answered with the chosen folder's path.
        /// </summary>
        public static QuestionViewModel GetInstance(IEventAggregator eventAggregator, ThreadSafeObservableCollection<UserFolder> folders, bool focused, int index, IConnector connector, IConnectorsContainer connectorsContainer)
        {
            return new DVFoldersViewModel(eventAggregator, folders, focused, index, connector, connectorsContainer);
        }
    }
}
