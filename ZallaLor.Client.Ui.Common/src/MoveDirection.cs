namespace ZallaLor.Client.Ui.Common
{
    /// <summary>
    /// Direction in which an item moves within an ordered list.
    /// </summary>
    public enum MoveDirection
    {
        Up,
        Down
    }
}
