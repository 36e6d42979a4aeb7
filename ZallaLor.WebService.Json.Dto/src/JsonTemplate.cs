/*
 * Template messages: a full template with questions, icon and scan settings, a light info record
 * with a guid and two modification dates, and the request and response types that carry them. Each
 * response constructor maps a server-side template record into these shapes.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZallaLor.WebService.Json.Dto
{
    public class JsonTemplate
    {
        public string Name { get; set; }

        public string Description { get; set; }

        public string Guid { get; set; }

        public DateTime TemplateModificationDate { get; set; }

        public DateTime IconModificationDate { get; set; }

        public byte[] Icon { get; set; }

        public JsonQuestion[] TemplateQuestions { get; set; }

        public JsonQuestion[] GlobalQuestions { get; set; }

        public JsonScanSettings ScanSettings { get; set; }
    }

    public class JsonTemplateInfo
    {
        public string Guid { get; set; }

        public DateTime TemplateModificationDate { get; set; }

        public DateTime IconModificationDate { get; set; }

    }

    public class GetJsonTemplateInfos : JsonDto
    {
    }

    public class GetJsonTemplateInfosResponse : JsonDto
    {
        public JsonTemplateInfo[] TemplateInfos { get; set; }

        /// <summary>
        /// Turns the sequence into an array once, reusing it if it already is one, so the count and
        /// the indexing do not enumerate it twice. A null sequence throws in ToArray.
        /// </summary>
        public GetJsonTemplateInfosResponse(IEnumerable<ClientTemplateModificationInfo> templates)
        {
            var templateArray = templates as ClientTemplateModificationInfo[] ?? templates.ToArray();
            
            // An empty sequence leaves TemplateInfos null, not an empty array.
            if (!templateArray.Any())
                return;

            this.TemplateInfos = new JsonTemplateInfo[templateArray.Length];

            // Builds one info per template at the same index, copying its guid and both
            // modification dates. For example, three templates give an array of three infos in the
            // same order.
            for (var templateIndex = 0; templateIndex < templateArray.Length; templateIndex++)
            {
                var template = templateArray[templateIndex];

                this.TemplateInfos[templateIndex] = new JsonTemplateInfo
                {
                    Guid = template.Guid,
                    TemplateModificationDate = template.TemplateModificationDateTime,
                    IconModificationDate = template.IconModificationDateTime
                };
            }
        }
    }

    public class GetJsonTemplateRequest : JsonDto
    {
        public string Guid { get; set; }
    }

    public class GetJsonTemplateResponse : JsonDto
    {
        public JsonTemplate Template { get; set; }

        public GetJsonTemplateResponse(ClientTemplateInfo templateInfo)
        {
            // The guid and both dates come from the record's ModificationInfo and the rest from
            // the record itself. The question arrays, icon bytes and scan settings are assigned by
            // reference, not copied.
            this.Template = new JsonTemplate
            {
                Guid = templateInfo.ModificationInfo.Guid,
                Name = templateInfo.Name,
                Description = templateInfo.Description,
                IconModificationDate = templateInfo.ModificationInfo.IconModificationDateTime,
                TemplateModificationDate = templateInfo.ModificationInfo.TemplateModificationDateTime,
                TemplateQuestions = templateInfo.TemplateQuestions,
                GlobalQuestions = templateInfo.GlobalQuestions,
                Icon = templateInfo.Icon,
                ScanSettings = templateInfo.ScanSettings
            };
        }
    }
}
