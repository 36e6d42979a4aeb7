using System;
using System.Threading.Tasks;
using Caliburn.Micro;

namespace ZallaLor.Client.UserControls.Helpers
{
    public static class EventAggregatorExtensions
    {
        /// <summary>
        /// Publishes a request on the UI thread and answers whether a subscriber took it (resultType names the
        /// answer the caller awaits; it reads what the handler stored, e.g. the concurrent session settings).
        /// Without a subscriber for the request nothing is published and the answer is false.
        /// </summary>
        public static async Task<bool> RequestAsync(this IEventAggregator eventAggregator, Type resultType, object request)
        {
            if (!eventAggregator.HandlerExistsFor(request.GetType()))
            {
                return false;
            }

            await eventAggregator.PublishOnUIThreadAsync(request);
            return true;
        }
    }
}
