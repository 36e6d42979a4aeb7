namespace ZallaLor.Client.Desktop
{
    /// <summary>
    /// An image editor whose running tool (crop, annotation, ...) can be cancelled by the application.
    /// </summary>
    public interface IImageEditor
    {
        void CallCancelCurrentFunctionFromOutside();
    }
}
