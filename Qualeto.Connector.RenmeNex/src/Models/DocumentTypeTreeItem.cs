/*
 * Wraps one class entry as a tree node with a display value, a parent link, a children list that
 * callers fill, and the entry's property definitions, which are copied once at construction. Path
 * is rebuilt on each read by walking up through Parent.
 */
using System.Collections.ObjectModel;
using Qualeto.Connector.RenmeNex.Api.Classes.Models.Repository_API;
using Qualeto.Types;
using ZallaLor.Client.Ui.Common.ViewModels;

namespace Qualeto.Connector.RenmeNex.Models
{
    /// <summary>
    /// Represents a <see cref="DocumentType"/> tree member in the RenmenexConnectorWindow tree.
    /// </summary>
    public class DocumentTypeTreeItem : ViewModelBase
    {
        private readonly string _displayValue;
        private readonly ClassEntry _relationalObject;
        private readonly string _id;
        private readonly DocumentTypeTreeItem _parent;
        /// <summary>
        /// Read-only reference; nodes are added by callers such as the tree builder, not here.
        /// </summary>
        private readonly ObservableCollection<DocumentTypeTreeItem> _children = new ObservableCollection<DocumentTypeTreeItem>();
        private ThreadSafeObservableCollection<PropertyDefinition> _properties = new ThreadSafeObservableCollection<PropertyDefinition>();

        public DocumentTypeTreeItem(DocumentTypeTreeItem parent, string id, string displayValue, ClassEntry relationalObject) : base(null)
        {
            _parent = parent;
            _id = id;
            _displayValue = displayValue;
            _relationalObject = relationalObject;

            // With null Properties the node starts with an empty list. Otherwise only the values
            // of the entries are copied, in the order the collection yields them.
            if (relationalObject.Properties != null)
            {
                foreach (var prop in relationalObject.Properties)
                {
                    Properties.Add(prop.Value);
                }
            }
        }
        
        public string DisplayValue => _displayValue;

        public ClassEntry RelationalObject => _relationalObject;

        public string Id => _id;

        public DocumentTypeTreeItem Parent => _parent;
        /// <summary>
        /// Recomputed on each read by recursion, so a root "Docs" with a child "Invoice" gives
        /// "\Docs\Invoice"; a node built with a null parent gives only "\" plus its own name.
        /// </summary>
        public string Path => Parent == null ? @"\" + DisplayValue : Parent.Path + @"\" + DisplayValue;

        public ObservableCollection<DocumentTypeTreeItem> Children
        {
            get { return _children; }
        }

        /// <summary>
        /// Assigning a new collection discards the one filled by the constructor.
        /// </summary>
        public ThreadSafeObservableCollection<PropertyDefinition> Properties
        {
            get { return _properties; }
            set { _properties = value; }
        }
    }
}
