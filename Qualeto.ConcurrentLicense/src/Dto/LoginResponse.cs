/*
 * Holds a parsed login reply: a success flag, a server message, an optional expiry date and an
 * optional session number, each a public property over a private field.
 */
using System;
using System.Runtime.CompilerServices;

namespace Qualeto.ConcurrentLicense.Dto
{
    public class LoginResponse
    {
        public bool Success
        {
            get => success;
            set => success = value;
        }

        public string Message
        {
            get => result;
            set => result = value;
        }

        public DateTime? ExpiryDate
        {
            get => expiryDate;
            set => expiryDate = value;
        }

        /// <summary>
        /// Copied into ConcurrentLicenseApi's shared session state after each successful login.
        /// </summary>
        public int? SessionId
        {
            get => sessionId;
            set => sessionId = value;
        }

        private bool success;
        private string result;
        private DateTime? expiryDate;
        private int? sessionId;
    }
}
