using System;
using System.Xml.Linq;
using System.Collections.ObjectModel;
using ZallaLor.Common;
using ZallaLor.Client.Common;
using ZallaLor.SystemTypes;
using ZallaLor.SystemTypes.Interfaces;
using ZallaLor.Client.Settings.Enums;
using ZallaLor.Client.Settings.Interfaces;

namespace ZallaLor.Client.Settings
{
    /// <summary>
    /// Class containing info about an expression item.
    /// </summary>
    public class ExpressionItem
    {
        /// <summary>
        /// Get or set if the expression is in regular expression format.
        /// </summary>
        public bool IsRegex { get; set; }

        /// <summary>
        /// Get or set the description of the expression item
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Get or set the content of the expression item.
        /// </summary>
        public string Content { get; set; }
    }

    /// <summary>
    /// Class containing info about a collection of expression items.
    /// </summary>
    public class ExpressionStore : VersionXmlContainerBase, IExpressionStore
    {
        /// <summary>
        /// Every constructor sets this. Save still creates it again if it is null.
        /// </summary>
        private Crypto _crypto;

        /// <summary>
        /// Initializes a new instance of the ExpressionStore class.
        /// </summary>
        /// <param name="root">The root element providing the xml base to use as this configuration file.</param>
        public ExpressionStore(XElement root)
            : base(root)
        {
            // The key is set before the null-root check, so even a store without a root has a
            // ready Crypto.
            _crypto = new Crypto();
            _crypto.SetKeyFromString(Constants.SecretKey, true);

            if (RootElement == null)
            {
                return;
            }

            // The collection is created only when a root exists, so a null root leaves
            // RedactionExpressions null.
            if (RedactionExpressions == null)
            {
                RedactionExpressions = new ObservableCollection<ExpressionItem>();
            }

            // Defaults are added only when the lookup returns null. A non-null but empty result
            // adds nothing, which leaves the collection empty.
            var templatesNode = root.GetAsEnumerable("expressions", "redactions");
            if (templatesNode == null)
            {
                AddDefaultExpressions();
                return;
            }

            foreach (var redactionNode in templatesNode)
            {
                RedactionExpressions.Add(new ExpressionItem()
                {
                    Content = redactionNode.GetXMLValue<string>("content"),
                    Description = redactionNode.GetXMLValue<string>("description"),
                    IsRegex = redactionNode.GetXMLValue("isregex", false)
                });
            }
        }

        /// <summary>
        /// Initializes a new instance of the ExpressionStore class.
        /// </summary>
        public ExpressionStore()
            : this(new XElement("expressions"))
        {
            Version = Constants.ExpressionStore.CurrentVersion;
        }

        /// <summary>
        /// Initializes a new instance of the ExpressionStore class.
        /// </summary>
        /// <param name="expressionStore">The existing ExpressionStore file.</param> 
        public ExpressionStore(IExpressionStore expressionStore)
            : this(new XElement("expressions"))
        {
            Version = Constants.ExpressionStore.CurrentVersion;
            // This replaces the collection filled by the delegated constructor, including any
            // defaults, and shares the caller's collection.
            RedactionExpressions = expressionStore.RedactionExpressions;
        }

        /// <summary>
        /// Saves the changes for this configuration file to disk.
        /// </summary>
        public void Save()
        {
            if (_crypto == null)
            {
                _crypto = new Crypto();
                _crypto.SetKeyFromString(Constants.SecretKey, true);
            }

            var root = RootElement;
            if (root != null)
            {
                root.ModifyDateTimeIfEquiped();
            }

            // Set is called with an empty value before one redactions element per item is appended
            // under expressions.
            XElementBase.Set<char>(root, "expressions", "redactions", string.Empty);

            var redactionsListNode = root.Element("expressions");
            foreach (ExpressionItem content in RedactionExpressions)
            {
                // Children are written in the order content, description, isregex. The constructor
                // reads them by name, so their order does not matter there.
                redactionsListNode.Add(new XElement("redactions",
                    new XElement("content", content.Content),
                    new XElement("description", content.Description),
                    new XElement("isregex", content.IsRegex)));
            }
        }

        /// <summary>
        /// Add default expressions to the ExpressionItems.
        /// </summary>
        private void AddDefaultExpressions()
        {
            // Both defaults are flagged as regular expressions, so their content is used as
            // patterns, not literal text.
            var title = new ExpressionItem();
            title.Content = "(Epost:|E-post:|PDF:[0-9]{1,})"; // Expression regex for title
            title.IsRegex = true;
            title.Description = "Ta bort skannings informasjon i toppen av dokumentet";

            RedactionExpressions.Add(title);

            var footer = new ExpressionItem();
            footer.Content = "([a-zA-Z0-9]{1,})[-]([a-zA-Z0-9]{1,})[-]([a-zA-Z0-9]{1,})[-]([a-zA-Z0-9]{1,})[-]([a-zA-Z0-9]{1,})"; // Expression regex for footer
            footer.IsRegex = true;
            footer.Description = "Ta bort bunnteksten med skannings informasjon";

            RedactionExpressions.Add(footer);
        }

        /// <summary>
        /// Gets or sets all the expressions items
        /// </summary>
        public ObservableCollection<ExpressionItem> RedactionExpressions { get; set; }
    }
}
