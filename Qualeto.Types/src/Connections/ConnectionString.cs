namespace Qualeto.Types.Connections;

/// <summary>
/// Represents a connection string.
/// </summary>
public class ConnectionString
{
    #region Constructors

    /// <summary>
    /// Constructs a connection string.
    /// </summary>
    /// <param name="value">A string value.</param>
    /// <param name="isOdbc">Specifies whether the connection string is used for ODBC or not.</param>
    public ConnectionString(string value, bool isOdbc)
    {
        IsOdbc = isOdbc;
        Value = value;
    }

    #endregion
    
    #region Properties
    
    /// <summary>
    /// Gets or sets a sign of whether the connection string is used for ODBC.
    /// </summary>
    public bool IsOdbc { get; set; }

    /// <summary>
    /// Gets or sets a string value.
    /// </summary>
    public string Value { get; set; }

    #endregion
}
