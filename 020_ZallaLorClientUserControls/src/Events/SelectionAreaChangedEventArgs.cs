namespace ZallaLor.Client.UserControls.Events
{
    /// <summary>
    /// Published by the workspace view when the selection box is drawn or moved: the area from its top-left to its
    /// bottom-right corner in image pixels at the current zoom (all zero when nothing is selected).
    /// </summary>
    public class SelectionAreaChangedEventArgs
    {
        public SelectionAreaChangedEventArgs(int x1, int y1, int x2, int y2)
        {
            X1 = x1;
            Y1 = y1;
            X2 = x2;
            Y2 = y2;
        }

        public int X1 { get; }
        public int Y1 { get; }
        public int X2 { get; }
        public int Y2 { get; }
    }
}
