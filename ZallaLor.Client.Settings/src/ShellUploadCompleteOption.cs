/*
 * Lists where the shell goes after an upload completes; ICapturePackSettings holds the choice.
 */
namespace ZallaLor.Client.Settings
{
    public enum ShellUploadCompleteOption
    {
        /// <summary>
        /// Value 0, so also the default of an unset field.
        /// </summary>
        StayOnScreen,
        GoToTemplates,
        GoToQuestions
    }
}
