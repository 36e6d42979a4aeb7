namespace ZallaLor.Client.Networking
{
    /// <summary>
    /// Byte sizes
    /// </summary>
    public enum Sizes : long
    {
        Kilobyte = 1024
    }
}
