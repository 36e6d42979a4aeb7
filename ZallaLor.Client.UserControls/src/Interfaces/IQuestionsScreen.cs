/*
 * A Caliburn.Micro screen that loads templates asynchronously and exposes the selected template
 * and a GUID string.
 */
using Caliburn.Micro;
using ZallaLor.Client.Settings;
using System.Threading.Tasks;

namespace ZallaLor.Client.UserControls.Interfaces
{
    public interface IQuestionsScreen : IScreen
    {
        string SelectedTemplateGuid { get; }

        Task InitialiseTemplatesAsync();

        QualetoTemplateBase SelectedQualetoTemplate { get; set; }
    }
}
