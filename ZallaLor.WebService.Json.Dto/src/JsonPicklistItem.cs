/*
 * Picklist messages: key/value items, a request that names a template, a picklist and answers, and
 * a response that holds the items.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;

namespace ZallaLor.WebService.Json.Dto
{
    public class JsonPicklistItem
    {
        public string Key { get; set; }

        public string Value { get; set; }
    }

    public class GetJsonPicklistItems : JsonDto
    {
        public string TemplateGuid { get; set; }

        public string Guid { get; set; }

        public IDictionary<string, string> Answers { get; set; }
    }

    public class JsonPicklistItemsResponse : JsonDto
    {
        public string Guid { get; set; }

        public JsonPicklistItem[] Items { get; set; }

        public JsonPicklistItemsResponse(string guid, JsonPicklistItem[] items)
        {
            this.Guid = guid;

            // Null or empty input leaves Items null rather than an empty array.
            if (items == null || !items.Any())
                return;

            // The array is copied, so the caller's array can change afterwards, but the item
            // objects are shared.
            this.Items = new JsonPicklistItem[items.Length];

            items.CopyTo(this.Items, 0);
        }
    }
}
