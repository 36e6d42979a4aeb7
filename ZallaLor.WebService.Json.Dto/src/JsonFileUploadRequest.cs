/*
 * Upload request: ServiceStack passes the raw body as RequestStream through
 * IRequiresRequestStream, and IReturn marks JsonFileUploadResponse as the reply.
 */
using System.IO;
using System.Web;
using ServiceStack;
using ServiceStack.Web;

namespace ZallaLor.WebService.Json.Dto
{
    public class JsonFileUploadRequest : JsonRequestDto, IRequiresRequestStream, IReturn<JsonFileUploadResponse>
    {
        public string FileName { get; set; }

        public Stream RequestStream { get; set; }

        public string TemplateGuid { get; set; }

    }
}
