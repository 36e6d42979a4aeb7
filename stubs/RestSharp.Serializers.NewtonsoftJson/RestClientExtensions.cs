// Stand-in for RestSharp.Serializers.NewtonsoftJson: UseNewtonsoftJson, the one member the code calls.
// Here it leaves the client as it is: the callers serialise request bodies and parse responses
// themselves with Json.NET, so the client's own serializer is never used.
namespace RestSharp.Serializers.NewtonsoftJson
{
    public static class RestClientExtensions
    {
        public static IRestClient UseNewtonsoftJson(this IRestClient client)
        {
            return client;
        }
    }
}
