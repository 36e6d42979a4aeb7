namespace ZallaLor.Client.Networking
{
    /// <summary>
    /// The session uploads are sent under (IWebService.Session). Category and Department are the operator's
    /// filing, which the product server doesn't report: they stay null here.
    /// </summary>
    public class WebServiceSession
    {
        public string SessionId { get; set; }

        public string Token { get; set; }

        public string OperatorName { get; set; }

        public string TimeStamp { get; set; }

        public string Category { get; set; }

        public string Department { get; set; }
    }
}
