using Caliburn.Micro;

namespace ZallaLor.Client.UserControls.Interfaces
{
    /// <summary>
    /// Contract for a single index question shown on a screen, read back after the user answers.
    /// </summary>
    public interface IQuestionScreen : IScreen, System.IDisposable
    {
        string TagName { get; }

        string Value { get; }

        bool IsRequired { get; }

        bool RegexMatches { get; }

        bool MinLengthMatches { get; }

        /// <summary>
        /// The key the answer is sent under.
        /// </summary>
        string ResolvedValue { get; }
        void UnsubscribeEvent();
    }
}
