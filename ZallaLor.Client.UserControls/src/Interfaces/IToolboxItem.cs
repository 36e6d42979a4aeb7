namespace ZallaLor.Client.UserControls.Interfaces
{
    /// <summary>
    /// Drawing-tool item placed on a page image, with coordinates and scaling.
    /// </summary>
    public interface IToolboxItem
    {
        /// <summary>
        /// Takes an object argument so it can be bound as a command parameter.
        /// </summary>
        void SetDeleted(object obj);

        int StartX { get; set; }
        int StartY { get; set; }
        int EndX { get; set; }
        int EndY { get; set; }
        bool IsDeleted { get; set; }
        bool IsSelected { get; set; }
        double ScaleFactor { get; set; }
        double Horizontal { get; set; }
        double Vertical { get; set; }
        double ActualScaleFactor { get; set; }
        float ImageHeight { get; set; }
        float ImageWidth { get; set; }

        // Where the item was drawn: canvas points less the image's offset, at ScaleFactor, on a preview of
        // ControlWidth x ControlHeight pixels zoomed by CompositionZoom; the scroll offsets it was drawn at.
        double StartControlXPos { get; set; }
        double StartControlYPos { get; set; }
        double EndControlXPos { get; set; }
        double EndControlYPos { get; set; }
        float ControlWidth { get; set; }
        float ControlHeight { get; set; }
        double CompositionZoom { get; set; }
        double XPositionView { get; set; }
        double YPositionView { get; set; }
        double Left { get; }
        double Top { get; }
        double Right { get; }
        double Bottom { get; }
        double Width { get; }
        double RotationAngle { get; set; }
        double Opacity { get; set; }

        /// <summary>The drawn area on an image of imageWidth x imageHeight pixels.</summary>
        (double top, double left, double width, double height) GetAnnotationGraphicLocation(int imageWidth, int imageHeight);

        /// <summary>The metadata a file carrying the annotation is sent with: the session, the template and the annotation.</summary>
        ZallaLor.WebService.Json.Dto.JsonMetadataUploadRequest GetJsonMetadata(string templateName, string sessionId, string timeStamp);
    }
}
