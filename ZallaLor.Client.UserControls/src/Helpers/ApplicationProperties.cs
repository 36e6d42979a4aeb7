/*
 * Holds the per-application settings shared through IApplicationProperties: a desktop flag fixed
 * at construction, a settable Template, and three metadata dictionaries. The dictionaries start
 * empty and are handed out by reference, so callers add entries in place and every holder of this
 * object sees them.
 */
using System.Collections.Generic;
using ZallaLor.Client.Common;
using ZallaLor.Client.UserControls.Interfaces;
using ZallaLor.WebService.Json.Dto;

namespace ZallaLor.Client.UserControls.Helpers
{
    public class ApplicationProperties : IApplicationProperties
    {
        private readonly bool _isDesktopClient;

        private readonly IDictionary<string, string> _templateMetadata = new Dictionary<string, string>();
        private readonly IDictionary<string, string> _metadata = new Dictionary<string, string>();
        private readonly IDictionary<string, string> _clientMetadata = new Dictionary<string, string>();
        
        private JsonTemplate _template;

        public ApplicationProperties(bool isDesktopClient)
        {
            _isDesktopClient = isDesktopClient;
        }

        public bool IsDesktopClient => _isDesktopClient;

        /// <summary>
        /// Constant; it ignores the constructor argument and the template.
        /// </summary>
        public CapturePackType CapturePackType => CapturePackType.LocalSingleUserAxis;

        public JsonTemplate Template
        {
            get => _template;
            set => _template = value;
        }

        public IDictionary<string, string> TemplateMetadata => _templateMetadata;

        public IDictionary<string, string> GlobalMetadata => _metadata;

        public IDictionary<string, string> ClientMetadata => _clientMetadata;
    }
}
