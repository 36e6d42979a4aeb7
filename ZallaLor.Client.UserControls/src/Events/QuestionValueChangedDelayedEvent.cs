namespace ZallaLor.Client.UserControls.Events
{
    /// <summary>
    /// Raised some time after a question's value changed, with the question's index.
    /// </summary>
    public class QuestionValueChangedDelayedEvent
    {
        public int Index { get; }

        public QuestionValueChangedDelayedEvent(int index)
        {
            Index = index;
        }
    }
}
