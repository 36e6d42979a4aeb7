/*
 * Holds a parsed logout reply, a success flag and a server message, each a public property backed
 * by a private field.
 */
using System.Runtime.CompilerServices;
using System.Text.Json.Serialization;

namespace Qualeto.ConcurrentLicense.Dto
{
    public class LogoutResponse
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

        private bool success;
        private string result;
    }
}
