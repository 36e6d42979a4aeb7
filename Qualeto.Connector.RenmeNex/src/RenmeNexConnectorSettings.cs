/*
 * Holds a RenmeNex connector's per-instance settings as an XML tree managed by the base settings
 * class. Scalar values sit in named child nodes of Root, where GetString reads them and Root.Set
 * writes them, while the field mappings live in an in-memory list. The constructor stamps the
 * version attribute and copies the children of the fields node into that list. After that, edits
 * go to the list, and the AddSettingsToRoot override rebuilds the fields node from it.
 */
using System.Collections.Generic;
using Qualeto.Connector.RenmeNex.Helpers;
using Qualeto.Connector.RenmeNex.Models;
using System.Xml.Linq;
using Qualeto.CSCommon.Types;
using Qualeto.Connector.RenmeNex.Api.Interfaces;
using System;

namespace Qualeto.Connector.RenmeNex
{
    public class RenmeNexConnectorSettings : RenmeNexConnectorSettingsBase
    {
        /// <summary>
        /// In-memory copy of the field mappings. Fields returns this same list, so callers edit it
        /// in place.
        /// </summary>
        private readonly List<DocumentField> _fields = new List<DocumentField>();
        private const string EncSalt = "ENCRYPTION_SALT_PLACEHOLDER";
        private const string SettingsVersion = "1.0";
        private const string DestinationFolderNode = "destinationfolderpath";
        private const string DestinationFileTitleNode = "destinationfiletitle";
        private const string RootDocumentTypeNode = "rootdocumenttype";
        private const string FolderSourceNode = "foldersource";
        private const string AppliedDocumentTypeNode = "applieddocumenttype";
        private const string AppendingEnabledNode = "appendingenablednode";
        public const string FieldsNode = "fields";
        public const string FieldNode = "field";
        public const string KeyNode = "key";
        public const string ValueNode = "value";
        public const string TitleNode = "title";

        public RenmeNexConnectorSettings(string settings) :
            base(settings, EncSalt)
        {
            // Set after the base constructor has loaded the settings string, so every instance
            // carries version 1.0 whatever the input held.
            Root.SetAttribute(VersionAttribute, SettingsVersion);
            LoadFields();
        }

        public string DestinationFolder
        {
            get => GetString(DestinationFolderNode);
            set => Root.Set(DestinationFolderNode, value);
        }

        public string DestinationFileTitle
        {
            get => GetString(DestinationFileTitleNode);
            set => Root.Set(DestinationFileTitleNode, value);
        }

        public string RootDocumentType
        {
            get => GetString(RootDocumentTypeNode);
            set => Root.Set(RootDocumentTypeNode, value);
        }

        public string AppliedDocumentType
        {
            get => GetString(AppliedDocumentTypeNode);
            set => Root.Set(AppliedDocumentTypeNode, value);
        }

        public string AppendingEnabled
        {
            get => GetString(AppendingEnabledNode);
            set => Root.Set(AppendingEnabledNode, value);
        }

        public FolderSource FolderSource
        {
            get
            {
                var value = GetString(FolderSourceNode);
                // Falls back to Home when the node is missing or its text is neither a
                // FolderSource name nor a number.
                return Enum.TryParse(value, out FolderSource result) ? result : FolderSource.Home;
            }
            set => Root.Set(FolderSourceNode, value);
        }

        public List<DocumentField> Fields
        {
            get => _fields;
        }

        private void LoadFields()
        {
            // Clearing first makes a repeat call replace the entries rather than add them a second
            // time.
            Fields.Clear();

            var nodes = Root.Elements(FieldsNode);
            // Takes every child of every fields node whatever its element name. The key, value and
            // title child nodes fill Name, Expression and Title, and the Type attribute fills
            // DataType.
            foreach (var element in nodes.Elements())
            {
                var df = new DocumentField {
                    Name = element.GetString(KeyNode),
                    Expression = element.GetString(ValueNode),
                    Title = element.GetString(TitleNode),
                    DataType = element.GetStringAttribute("Type")
                };

                Fields.Add(df);
            }
        }

        protected override void AddSettingsToRoot()
        {
            // Empties and rebuilds the fields node from Fields, so entries removed from the list
            // also disappear from the XML. Each entry is written as a field element with key and
            // value children and a Type attribute.
            var fields = GetNode(FieldsNode);
            fields.RemoveAll();
            foreach (var field in Fields)
            {
                var node = new XElement(FieldNode);
                node.Set(KeyNode, field.Name);
                node.Set(ValueNode, field.Expression);
                node.SetAttribute("Type", field.DataType);
                fields.Add(node);
            }
        }
    }
}
