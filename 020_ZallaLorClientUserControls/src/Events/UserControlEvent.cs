namespace ZallaLor.Client.UserControls.Events
{
    /// <summary>
    /// Hands a question's capture control (text box or combo box) on for filling; the flag is true for barcode and false for OCR.
    /// </summary>
    public class UserControlEvent
    {
        public System.Windows.FrameworkElement Control { get; }
        public bool IsBarcode { get; }

        public UserControlEvent(System.Windows.FrameworkElement control, bool isBarcode)
        {
            Control = control;
            IsBarcode = isBarcode;
        }
    }
}
