/*
 * A message without data; its arrival alone signals that a signature was added.
 */
namespace ZallaLor.Client.UserControls.Events
{
    public class SignatureAddedEvent
    {
        public SignatureAddedEvent()
        {
        }
    }
}
