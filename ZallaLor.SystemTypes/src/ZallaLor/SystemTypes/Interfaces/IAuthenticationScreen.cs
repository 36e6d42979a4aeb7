using System.Security;

namespace ZallaLor.SystemTypes.Interfaces;

public interface IAuthenticationScreen
{
    string Domain { get; set; }

    string UserName { get; set; }

    /// <summary>
    /// A SecureString keeps the password out of a plain string; callers decide who disposes it.
    /// </summary>
    SecureString Password { get; set; }
    
    /// <summary>
    /// Displays a login screen on the message queue
    /// </summary>
    /// <param name="showDomain">True to show the Domain field, False to hide the Domain field</param>
    /// <param name="showRememberMe">True to show the Remember Me field, False to hide the Remember Me field</param>
    /// <param name="isFailedLogin">True to show a failed login message, False to hide the failed login message</param>
    /// <returns>True if user clicked OK, and False if user clicked the Cancel button</returns>
    bool ShowLogin(bool showDomain = false, bool showRememberMe = false, bool isFailedLogin = false);
}
