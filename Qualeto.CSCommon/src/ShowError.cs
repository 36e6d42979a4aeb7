using System;

namespace Qualeto.CSCommon
{
    /// <summary>
    /// An error whose message is meant for the user as it stands (e.g. a settings page that refuses to save);
    /// whoever catches it shows the message.
    /// </summary>
    public class ShowError : Exception
    {
        public ShowError(string message) : base(message)
        {
        }
    }
}
