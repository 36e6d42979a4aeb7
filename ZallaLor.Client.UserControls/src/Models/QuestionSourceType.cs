using ZallaLor.Client.Settings;

namespace Qualeto.Question.Models
{
    /// <summary>
    /// Where a Qualeto template's questions come from.
    /// </summary>
    public enum QuestionSourceType
    {
        Template,
        FileSystem,
        Integrated
    }

    public static class QuestionSourceTypeExtensions
    {
        /// <summary>
        /// A template that saves to the file system asks for its folder; one naming a connector asks the
        /// connector's questions; any other asks the server template's questions.
        /// </summary>
        public static QuestionSourceType GetQuestionSourceType(this QualetoTemplateBase template)
        {
            if (template.FileSystemEnabled)
            {
                return QuestionSourceType.FileSystem;
            }

            return string.IsNullOrEmpty(template.ConnectorSource) ? QuestionSourceType.Template : QuestionSourceType.Integrated;
        }
    }
}
