namespace ZallaLor.Client.UserControls.Events
{
    using System.Windows.Controls;

    /// <summary>
    /// Raised when text within a text box is supposed to be changed.
    /// </summary>
    public class ImageProcessingEvent
    {
        /// <summary>
        /// The text box itself travels with the message, so the handler writes straight into that
        /// control.
        /// </summary>
        private readonly TextBox textBox;
        private readonly bool isBarcode;

        public TextBox TextBox => textBox;

        public bool IsBarcode => isBarcode;

        /// <summary>The image file the control names; Callback puts the processed file's path back into it.</summary>
        public string Url => textBox.Text;

        public void Callback(string path)
        {
            textBox.Text = path;
        }

        /// <summary>
        /// isBarcode defaults to false, so callers that omit it get the plain text case.
        /// </summary>
        public ImageProcessingEvent(TextBox textBox, bool isBarcode = false)
        {
            this.textBox = textBox;
            this.isBarcode = isBarcode;
        }
    }
}
