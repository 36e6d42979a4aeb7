using System;

namespace Qualeto.Settings.Sql
{
    /// <summary>
    /// An error of the connector settings, with a message for the user.
    /// </summary>
    public class QualetoException : Exception
    {
        public QualetoException(string message) : base(message)
        {
        }
    }
}
