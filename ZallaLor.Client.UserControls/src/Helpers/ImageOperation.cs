namespace ZallaLor.Client.UserControls.Helpers
{
    /// <summary>
    /// One step of a page's image processing chain, as the workspace's processing toggles name them.
    /// </summary>
    public enum ImageOperation
    {
        Binarization,
        DeleteBorder,
        RemoveBlank,
        DeleteWhiteSpace,
        Orientation,
        Deskew,
        Denoise,
        Sharpen,
        RemovePunchHole,
        InvertText,
        DotRemoval,
        LineRemoval
    }
}
