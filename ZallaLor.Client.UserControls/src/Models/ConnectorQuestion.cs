using System.Collections.Generic;

namespace Qualeto.Question.Models
{
    /// <summary>
    /// How a connector question is answered.
    /// </summary>
    public enum QuestionType
    {
        Text,
        DropDownList
    }

    /// <summary>
    /// A question a connector asks for its metadata (in place of a server template question): its tag, caption,
    /// value and the rules its answer must meet.
    /// </summary>
    public class ConnectorQuestion
    {
        public string TagName { get; set; }

        public string Title { get; set; }

        public string MetaDataValue { get; set; }

        public bool? IsRequired { get; set; }

        public int? MinLength { get; set; }

        public int? MaxLength { get; set; }

        public string RegExp { get; set; }

        /// <summary>
        /// The text shown when an answer fails <see cref="RegExp"/>.
        /// </summary>
        public string RegexErrorText { get; set; }

        public string InputMask { get; set; }

        public string Name { get; set; }

        public string Label { get; set; }

        public string Prompt { get; set; }

        public QuestionType Type { get; set; }

        /// <summary>
        /// The tabs (connector sources) the question shows on; none for a question of its own.
        /// </summary>
        public List<string> Tabs { get; set; } = new List<string>();

        /// <summary>
        /// The search the connector runs for a drop-down: its method and the range it searches.
        /// </summary>
        public string Method { get; set; }

        public string ValueFrom { get; set; }

        public string ValueTo { get; set; }

        public bool ClearOnNew { get; set; }

        public bool ClearOnSearch { get; set; }

        /// <summary>
        /// The error text of the pattern, else the pattern itself.
        /// </summary>
        public string GetRegexErrorText()
        {
            return string.IsNullOrWhiteSpace(RegexErrorText) ? RegExp : RegexErrorText;
        }
    }
}
