/*
 * Upload messages: a metadata request and the two results that answer uploads. The request
 * describes a document, the client and user that sent it, its question answers and its attached
 * files. Each result reports an error flag, an error message and a template id. The request has
 * three constructors: an empty one that creates all three question dictionaries, one that builds
 * on the empty one and fills the session, status and token fields, and a copy constructor.
 */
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

        public IDictionary<string, string> MenuTemplateQuestions { get; set; }

        // The session the upload is sent under
        public string SessionId { get; set; }

        public string OperatorName { get; set; }

        public string Category { get; set; }

        public string Department { get; set; }

        public string TimeStamp { get; set; }

        public string ClientPid { get; set; }

        public string DocumentStatus { get; set; }

        // The files sent with the upload
        public JsonMetadataFileInfo[] Files { get; set; }

        // Key, group and sequence the document is filed under, and those of the document it links to
        public string Key { get; set; }

        public string Group { get; set; }

        public string Sequence { get; set; }

        public string LinkKey { get; set; }

        public string LinkGroup { get; set; }

        public string LinkSequence { get; set; }

        /// <summary>
        /// Creating the dictionaries here lets a new request take entries without a null check,
        /// until a setter replaces them.
        /// </summary>
        public JsonMetadataUploadRequest()
        {
            this.TemplateQuestions = new Dictionary<string, string>();
            this.GlobalQuestions = new Dictionary<string, string>();
            this.MenuTemplateQuestions = new Dictionary<string, string>();
        }

        /// <summary>
        /// Runs the empty constructor first, then overwrites TemplateQuestions with the caller's
        /// dictionary. The request then shares that object, and a null argument leaves the property
        /// null. Token is the field inherited from JsonRequestDto.
        /// </summary>
        public JsonMetadataUploadRequest(string category, string sessionId, string department, string timeStamp, string clientPid, string documentStatus, IDictionary<string, string> templateQuestions, string token)
            : this()
        {
            this.Category = category;
            this.SessionId = sessionId;
            this.Department = department;
            this.TimeStamp = timeStamp;
            this.ClientPid = clientPid;
            this.DocumentStatus = documentStatus;
            this.TemplateQuestions = templateQuestions;
            this.Token = token;
        }

        /// <summary>
        /// Copies the file, template, client and user strings, and rebuilds the template and global
        /// question maps with ToDictionary, so later edits to one copy's maps do not reach the
        /// other. ToDictionary throws if either source map is null.
        /// </summary>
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
