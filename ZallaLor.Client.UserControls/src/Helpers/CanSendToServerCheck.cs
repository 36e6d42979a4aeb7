/*
 * Decides whether a set of question screens may be sent: null gives false, while an empty array
 * passes every test and gives true.
 */
using System.Linq;
using ZallaLor.Client.UserControls.Interfaces;
using ZallaLor.Client.UserControls.ViewModels;
using ZallaLor.Client.UserControls.ViewModels.QuestionViews;

namespace ZallaLor.Client.UserControls.Helpers
{
    public class CanSendToServerCheck
    {
        public static bool CanSendToServer(IQuestionScreen[] questions)
        {
            if (questions == null)
                return false;

            // Questions that are not a QuestionScreenBaseViewModel yield null in the second test
            // and make the result false.
            return questions.Where(q => q.IsApplicable).All(q => q.Question.PicklistId.InDbId() == 1) && 
                   questions.All(q => (q as QuestionScreenBaseViewModel)?.IsRequiredAnsweredProplery == true) && 
                   questions.All(q => q.ScanError == null);
        }
    }
}
