/*
 * Wraps one template record for display. It copies the record's id, name, description and icon
 * into bindable properties once, at construction.
 */
using System;
using System.Windows.Media;
using Caliburn.Micro;
using ZallaLor.WebService.Json.Dto;

namespace ZallaLor.Client.UserControls.ViewModels
{
    public class TemplateViewModel : Screen
    {
        private readonly JsonTemplate _template;
        private string _templateGuid;
        private string _templateName;
        private string _templateTooltip;
        private ImageSource _templateIcon;

        public TemplateViewModel() { }

        public TemplateViewModel(JsonTemplate template)
        {
            // The template is dereferenced directly, so this constructor needs a non-null
            // argument.
            _template = template;
            TemplateGuid = template.Guid;
            TemplateName = template.Name;
            // A null or empty description falls back to the name, so the tooltip shows the name
            // when no description is given.
            TemplateTooltip = string.IsNullOrEmpty(template.Description) ? TemplateName : template.Description;
            TemplateImage = template.Icon.ToBitmapImage();
        }

        public JsonTemplate Template { get { return _template; } }
        public string TemplateGuid
        {
            get { return _templateGuid; }
            set
            {
                // Ordinal comparison treats two nulls as equal, so only a real change raises a
                // notification. TemplateImage has no such check and always notifies.
                if (string.CompareOrdinal(_templateGuid, value) == 0)
                    return;
                _templateGuid = value;
                NotifyOfPropertyChange(() => TemplateGuid);
            }
        }
        public string TemplateName
        {
            get { return _templateName; }
            set
            {
                if (string.CompareOrdinal(_templateName, value) == 0)
                    return;
                _templateName = value;
                NotifyOfPropertyChange(() => TemplateName);
            }
        }
        public string TemplateTooltip
        {
            get { return _templateTooltip; }
            set
            {
                if (string.CompareOrdinal(_templateTooltip, value) == 0)
                    return;
                _templateTooltip = value;
                NotifyOfPropertyChange(() => TemplateTooltip);
            }
        }
        public ImageSource TemplateImage
        {
            get { return _templateIcon; }
            set
            {
                _templateIcon = value;
                NotifyOfPropertyChange(() => TemplateImage);
            }
        }
    }
}
