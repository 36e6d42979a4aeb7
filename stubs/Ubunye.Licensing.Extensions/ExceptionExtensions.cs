// Stand-in for Ubunye.Licensing.Extensions' Exception.GetMessage() (the licensing SDK is not served).
// Here it gives the message to show: an AggregateException (a failed task) is unwrapped to its first inner
// exception's message.
using System;

namespace Ubunye.Licensing.Extensions
{
    public static class ExceptionExtensions
    {
        public static string GetMessage(this Exception exception)
        {
            var aggregate = exception as AggregateException;
            if (aggregate != null && aggregate.InnerExceptions.Count > 0)
            {
                return aggregate.InnerExceptions[0].GetMessage();
            }

            return exception?.Message;
        }
    }
}
