namespace ZallaLor.Client.UserControls
{
    /// <summary>
    /// Published by the Input settings page when the scanner source or its driver-UI suppression changes.
    /// </summary>
    public class SelectedTwainSourceEventArgs
    {
        public string ProductName { get; }
        public bool SuppressDriverUi { get; }

        public SelectedTwainSourceEventArgs(string productName, bool suppressDriverUi)
        {
            ProductName = productName;
            SuppressDriverUi = suppressDriverUi;
        }
    }
}
