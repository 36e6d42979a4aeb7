namespace ZallaLor.SystemTypes.Enums;

/// <summary>
/// Enumeration to be used when giving a response back from a command
/// </summary>
public enum ResponseAction
{
    /// <summary>
    /// Send the commands PayLoad as the response
    /// </summary>
    ReturnPayload,
    
    /// <summary>
    /// Do not return a payload drop the connection immediately
    /// </summary>
    CloseConnection
}
