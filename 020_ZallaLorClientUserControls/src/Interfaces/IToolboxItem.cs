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
    }
}
