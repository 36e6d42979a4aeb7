// Stand-in for ServiceStack's Authenticate request DTO (ServiceStack's client is not served).
// Here it is posted to /json/reply/Authenticate: provider "Password" signs in, "logout" ends the session.
using System.Collections.Generic;

namespace ServiceStack
{
    public class Authenticate
    {
        public string provider { get; set; }

        public string UserName { get; set; }

        public string Password { get; set; }

        public bool? RememberMe { get; set; }

        public Dictionary<string, string> Meta { get; set; }
    }
}
