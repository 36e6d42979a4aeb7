// Stand-in for ServiceStack.Interfaces' Web.IRequiresRequestStream (ServiceStack is not served).
// Here it marks a request DTO whose body is a raw stream (an uploaded file) rather than serialised fields.
using System.IO;

namespace ServiceStack.Web
{
    public interface IRequiresRequestStream
    {
        Stream RequestStream { get; set; }
    }
}
