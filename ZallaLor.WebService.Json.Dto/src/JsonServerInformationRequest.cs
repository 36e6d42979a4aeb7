namespace ZallaLor.WebService.Json.Dto
{
    public class JsonServerInformationRequest : JsonRequestDto
    {
        public string ClientHostName { get; set; }

        public string UserName { get; set; }

        public bool IsPro { get; set; }

        public string ClientId { get; set; }

        // The client's own version, sent with the request
        public string Version { get; set; }
    }
}
