namespace ZallaLor.Client.UserControls.Events
{
    /// <summary>
    /// Asks for the application's hot key to be registered (true) or released (false).
    /// </summary>
    public class RequestRegisterHotKey
    {
        public bool Register { get; }

        public RequestRegisterHotKey(bool register)
        {
            Register = register;
        }
    }
}
