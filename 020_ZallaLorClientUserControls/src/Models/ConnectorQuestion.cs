namespace Qualeto.Question.Models
{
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

        /// <summary>
        /// The error text of the pattern, else the pattern itself.
        /// </summary>
        public string GetRegexErrorText()
        {
            return string.IsNullOrWhiteSpace(RegexErrorText) ? RegExp : RegexErrorText;
        }
    }
}
