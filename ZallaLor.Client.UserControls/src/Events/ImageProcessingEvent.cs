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

        /// <summary>Puts the text or barcode read from the marked area into the control.</summary>
        public void Callback(string text)
        {
            textBox.Text = text;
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
