/*
 * Holds a fixed FTP user name and password as compile-time constants, so any assembly reading them
 * must be rebuilt after a change.
 */
namespace ZallaLor.Common
{
	/// <summary>
    /// FTP authentication
	/// </summary>
	public static class FtpConstants
    {
        public const string FtpUserNameConst = "svftpadmin";
        public const string FtpPasswordConst = "<FTP_PASSWORD>";
    }
}
