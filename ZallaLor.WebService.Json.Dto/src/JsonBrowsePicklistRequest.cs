/*
 * Request bodies for a folder browse by path. One variant adds a map of answers, and the picklist
 * variant also names a template and a picklist.
 */
using System.Collections.Generic;
using System.Web;

namespace ZallaLor.WebService.Json.Dto
{
    public class JsonBrowsePicklistRequest : JsonBrowseRequest
    {
        public string TemplateGuid { get; set; }

        public string PicklistGuid { get; set; }

        public IDictionary<string, string> Answers { get; set; }
    }

    public class JsonBrowseRequest : JsonRequestDto
    {
        public string Path { get; set; }
    }

    public class JsonBrowseRequest2 : JsonBrowseRequest
    {
        public IDictionary<string, string> Answers { get; set; }
    }
}
