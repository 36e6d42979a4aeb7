/*
 * Fixed identifiers for the connector and for its folder, content type and properties picklists,
 * plus the caption used on the connector's message boxes.
 */
namespace Qualeto.Connector.RenmeNex
{
    public class RenmeNexConstants
    {
        public const string ConnectorGuid = "{486DFA4C-D2D0-4B7B-BF02-DA50E8792DF6}";
        public const string FolderPicklistGuid = "{28A32DA0-CE69-4088-AECE-5F5E2F8C6080}";
        public const string ContentTypePicklistGuid = "{A90B12E4-349F-4FB7-B42B-44C7FCE95918}";
        public const string PropertiesPicklistGuid = "{188F79EF-DD2B-4A23-A51D-3EC7B7C86720}";
        public const string MessageBoxCaption = "RenmeNex";
    }
}
