namespace Qualeto.Connector
{
    /// <summary>
    /// Warning is 1, Info 2, Detailed 3; zero matches no member.
    /// </summary>
    public enum LogType
    {
        Warning = 1,
        Info,
        Detailed
    }
}
