namespace ZallaLor.Client.UserControls.Events
{
    /// <summary>
    /// Asked by the main view before it takes a seat on the concurrent-licence server; the answer (bool) tells
    /// whether the login may go ahead.
    /// </summary>
    public class LoginToConcurrentQualetoLicenseServer
    {
    }
}
