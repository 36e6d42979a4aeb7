/*
 * An empty message type; listeners react to its arrival alone.
 */
namespace ZallaLor.Client.UserControls.Events
{
    public class ScannedImageEvent
    {
    }
}
