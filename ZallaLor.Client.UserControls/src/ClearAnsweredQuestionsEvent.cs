/*
 * An empty message type that carries no data; its type is its only content.
 */
namespace ZallaLor.Client.UserControls
{
    namespace Events
    {
        public class ClearAnsweredQuestionsEvent
        {


        }
    }
}
