using System.Collections.Generic;
using System.Linq;

namespace ZallaLor.WebService.Json.Dto
{
    public class JsonFileUploadResponse : JsonDto
    {
        public string ErrorMessage { get; set; }

        public bool InError { get; set; }

        public string TemplateGuid { get; set; }
    }

    public class JsonMetadataUploadResponse : JsonDto
    {
        public string TemplateGuid { get; set; }

        public bool InError { get; set; }

        public string ErrorMessage { get; set; }
    }

    public class JsonMetadataUploadRequest : JsonRequestDto
    {
        public string UploadFileName { get; set; }

        public string OriginalFileName { get; set; }

        public string TemplateGuid { get; set; }

        public string ClientIpAddress { get; set; }

        public string ClientGuid { get; set; }

        public string ClientName { get; set; }

        public string ClientId { get; set; }

        public string ClientSerialNumber { get; set; }

        public string UserName { get; set; }
        
        public string UserEmail { get; set; }

        public string UserHomeFolder { get; set; }

        public IDictionary<string, string> TemplateQuestions { get; set; }

        public IDictionary<string, string> GlobalQuestions { get; set; }

        public JsonMetadataUploadRequest()
        {
            this.TemplateQuestions = new Dictionary<string, string>();
            this.GlobalQuestions = new Dictionary<string, string>();
        }

        public JsonMetadataUploadRequest(JsonMetadataUploadRequest instance)
        {
            this.UploadFileName = instance.UploadFileName;
            this.OriginalFileName = instance.OriginalFileName;
            this.TemplateGuid = instance.TemplateGuid;
            this.ClientIpAddress = instance.ClientIpAddress;
            this.ClientGuid = instance.ClientGuid;
            this.ClientName = instance.ClientName;
            this.ClientId = instance.ClientId;
            this.ClientSerialNumber = instance.ClientSerialNumber;
            this.UserName = instance.UserName;
            this.UserEmail = instance.UserEmail;
            this.UserHomeFolder = instance.UserHomeFolder;
            this.TemplateQuestions = instance.TemplateQuestions.ToDictionary(entry => entry.Key, entry => entry.Value);
            this.GlobalQuestions = instance.GlobalQuestions.ToDictionary(entry => entry.Key, entry => entry.Value);
        }
    }
}
