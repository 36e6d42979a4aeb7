namespace ZallaLor.Client.Common
{
    /// <summary>
    /// What this installation was built and installed as, read from the client's registry key.
    /// </summary>
    public static class BuildSystem
    {
        public static CapturePackType CapturePackType => RegistryHelpers.CapturePackType();
    }
}
