namespace ZallaLor.Client.UserControls.Helpers
{
    /// <summary>
    /// Holds a document name as a string; StreamOrNamePair.Create wraps Doc.
    /// </summary>
    public class NamePair
    {
        public string Doc;
    }
}
