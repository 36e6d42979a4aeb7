namespace Qualeto.CSCommon.Licensing
{
    /// <summary>
    /// The licence held as a seat on the concurrent-licence server only: the main view logs it in (Login) with
    /// the server's credentials before its other licence checks.
    /// </summary>
    public class ConcurrentLicense : QualetoLicense
    {
        public ConcurrentLicense() : base(false)
        {
        }
    }
}
