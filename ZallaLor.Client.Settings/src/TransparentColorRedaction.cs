/*
 * Holds a redaction rule's matched content, regex flag, description and brush, plus a Transparency
 * value, for ITransparentColorRedaction.
 */
using System.Windows.Media;
using ZallaLor.Client.Settings.Interfaces;

namespace ZallaLor.Client.Settings
{
    public class TransparentColorRedaction : ITransparentColorRedaction
    {
        public string Content { get; set; }

        public string Description { get; set; }

        public bool IsRegex { get; set; }

        public SolidColorBrush ColorBrush { get; set; }

        public float Transparency { get; set; }

        public void SetColor()
        {
        }

        public void SetTransparency()
        {
        }
    }
}
