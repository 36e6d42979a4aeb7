/*
 * Declares an empty event class with no fields, so its instances carry no data.
 */
namespace ZallaLor.Client.UserControls.Events
{
    public class CheckUploadCompositionEvent
    {
    }
}
