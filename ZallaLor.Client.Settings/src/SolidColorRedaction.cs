/*
 * Property bag for a redaction rule: matched content, whether it is a regex, a description and a
 * solid brush.
 */
using System.Windows.Media;
using ZallaLor.Client.Settings.Interfaces;

namespace ZallaLor.Client.Settings
{
    public class SolidColorRedaction : IRedaction
    {
        public string Content { get; set; }
        
        public string Description { get; set; }
        
        public bool IsRegex { get; set; }
        
        public SolidColorBrush ColorBrush { get; set; }
    }
}
