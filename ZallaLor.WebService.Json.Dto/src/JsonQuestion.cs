using System;
using System.Collections.Generic;

namespace ZallaLor.WebService.Json.Dto
{
    public class JsonQuestion
    {
        public QuestionType PlQuestionType { get; set; }

        public string Question { get; set; }

        public string TagName { get; set; }

        public string Default { get; set; }

        public string ToolTip { get; set; }

        public string SampleValue { get; set; }

        public string Regex { get; set; }

        public int Minimum { get; set; }

        public int Maximum { get; set; }

        public bool Required { get; set; }

        public bool Dynamic { get; set; }

        public string PicklistGuid { get; set; }

        public string TemplateGuid { get; set; }

        public bool HideDefaultValue { get; set; }

        // Read by the client's question view models: the question this one depends on, its tag name, and the input
        // mask shown in the question's tooltip.
        public string DependsOn { get; set; }

        public string DependsOnTagName { get; set; }

        public string InputMask { get; set; }

        // A connector's search question put in a question's shape by the client: the tab (connector source) it
        // belongs to, its prompt, the search range and type, and when its answer is cleared.
        public string Tab { get; set; }

        /// <summary>
        /// The connector a browse question lists folders of; empty for a UNC path.
        /// </summary>
        public string ConnectorName { get; set; }

        public string SearchPrompt { get; set; }

        public string ConnectorSearchFrom { get; set; }

        public string ConnectorSearchTo { get; set; }

        public string ConnectorSearchType { get; set; }

        public bool ClearOnNew { get; set; }

        public bool ClearOnSearch { get; set; }

        public enum QuestionType
        {
            Edit,
            List,
            EditList,
            Browse,
            Password,
            Date,
            Time,
            Boolean,
            Integer,
            Double,
            BrowseList,
            // Questions the client builds for a connector: a list and a folder tree.
            ConnectorList,
            ConnectorTree
        }

    }

}
