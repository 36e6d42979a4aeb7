// Stand-in for ServiceStack.Interfaces' IReturn<T> (ServiceStack is not served).
// Here it marks a request DTO with the response type the service answers it with; it has no members.
namespace ServiceStack
{
    public interface IReturn<T>
    {
    }
}
