/*
 * Gives read access to client settings and to three separate string-keyed metadata dictionaries
 * (template, global and client); only Template can be replaced, while the dictionaries themselves
 * cannot be swapped.
 */
using System.Collections.Generic;
using ZallaLor.Client.Common;
using ZallaLor.WebService.Json.Dto;

namespace ZallaLor.Client.UserControls.Interfaces
{
    public interface IApplicationProperties
    {
        bool IsDesktopClient { get; }
        CapturePackType CapturePackType { get; }
        JsonTemplate Template { get; set; }
        IDictionary<string, string> TemplateMetadata { get; }
        IDictionary<string, string> GlobalMetadata { get; }
        IDictionary<string, string> ClientMetadata { get; }
    }
}
