namespace ZallaLor.Client.UserControls.Events
{
    using Telerik.Windows.Controls;

    /// <summary>
    /// Raised when text within a combo box is supposed to be changed.
    /// </summary>
    public class ImageProcessingEventSelect
    {
        /// <summary>
        /// Counterpart of ImageProcessingEvent for a Telerik combo box; the control instance is
        /// passed so the handler can set its text.
        /// </summary>
        private readonly RadComboBox comboBox;
        private readonly bool isBarcode;

        public RadComboBox ComboBox => comboBox;

        public bool IsBarcode => isBarcode;

        /// <summary>Puts the text or barcode read from the marked area into the control.</summary>
        public void Callback(string text)
        {
            comboBox.Text = text;
        }

        /// <summary>
        /// isBarcode defaults to false, matching ImageProcessingEvent.
        /// </summary>
        public ImageProcessingEventSelect(RadComboBox comboBox, bool isBarcode = false)
        {
            this.comboBox = comboBox;
            this.isBarcode = isBarcode;
        }
    }
}
