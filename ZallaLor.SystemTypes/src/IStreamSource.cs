/// <summary>
/// Exposes a position, read and write flags, and an Invoke call taking a target and arguments.
/// </summary>
internal interface IStreamSource
{
    long Position
    {
        get;
    }
    
    bool CanRead
    {
        get;
    }
    
    bool CanWrite
    {
        get;
    }
    
    object? Invoke(object target, object[] arguments);
}
