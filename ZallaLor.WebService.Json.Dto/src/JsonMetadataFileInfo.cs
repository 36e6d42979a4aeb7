/*
 * One file attached to a metadata upload: its name, metadata file and template id.
 */
namespace ZallaLor.WebService.Json.Dto
{
    public class JsonMetadataFileInfo
    {
        public string FileName { get; set; }
        
        public string MetadataFile { get; set; }
        
        public string TemplateGuid { get; set; }
    }
}
