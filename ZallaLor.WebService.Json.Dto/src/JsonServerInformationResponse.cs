namespace ZallaLor.WebService.Json.Dto
{
    public class JsonServerInformationResponse : JsonDto
    {
        // Client 
        public string ClientIpAddress { get; set; }

        public string ClientGuid { get; set; }

        public string ClientName { get; set; }

        public string ClientId { get; set; }

        // User
        public string UserHomeFolder { get; set; }

        public string UserEmail { get; set; }
        
        public string ServerVersion { get; set; }

        public bool AllowUpdate { get; set; }

        public string FtpUsername { get; set; }

        public string FtpPassword { get; set; }

        public int FtpPort { get; set; }

        public string[] SupportedDocumentFormats { get; set; }
        
        public string HpnVersion { get; set; }

        // The server's licensed edition name (the client compares it with "Free Edition")
        public string Edition { get; set; }

        // The address of the product authorization (update) service the server names; the client asks it for the
        // latest version
        public string ProductAuthorization { get; set; }
    }
}
