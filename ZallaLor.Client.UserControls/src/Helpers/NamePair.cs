namespace ZallaLor.Client.UserControls.Helpers
{
    /// <summary>
    /// Holds a document name as a string; StreamOrNamePair.Create wraps Doc.
    /// </summary>
    public class NamePair
    {
        public string Doc;

        /// <summary>
        /// The name without its extension (a name fed back from an earlier round carries one).
        /// </summary>
        public static string CreateBaseName(string name) => System.IO.Path.GetFileNameWithoutExtension(name);
    }
}
