// Stand-in for ServiceStack's URL extensions (ServiceStack's client is not served).
// Here they build the predefined route /json/reply/<TypeName> of a request DTO; the GET and upload forms
// carry the DTO's set properties in the query string (ServiceStack.Text's QueryStringSerializer).
namespace ServiceStack
{
    public static class UrlExtensions
    {
        public static string ToReplyUrl(this object requestDto)
        {
            return "/json/reply/" + requestDto.GetType().Name;
        }

        public static string ToGetUrl(this object requestDto)
        {
            string query = QueryStringSerializer.SerializeToString(requestDto);
            return string.IsNullOrEmpty(query) ? requestDto.ToReplyUrl() : requestDto.ToReplyUrl() + "?" + query;
        }

        // The body of such a POST is the uploaded stream, so the DTO's own values go in the query string.
        public static string ToPostUrl(this object requestDto)
        {
            return requestDto.ToGetUrl();
        }
    }
}
