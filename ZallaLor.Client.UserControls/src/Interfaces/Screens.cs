using Caliburn.Micro;

namespace ZallaLor.Client.UserControls.Interfaces
{
    // The screens ZallaLor.Client.Desktop registers in its container and resolves through IoC; callers use them as IScreen.
    /// <summary>The main window's content (ZallaLor.Client.Desktop MainViewModel), activated by the shell.</summary>
    public interface IMainScreen : IScreen
    {
    }

    /// <summary>The workspace: documents, composition, preview and questions.</summary>
    public interface IDesktopClientMainScreen : IScreen
    {
    }

    /// <summary>The status bar with its timed tabs.</summary>
    public interface IStatusbarScreen : IScreen
    {
    }

    /// <summary>Settings tab "Input": scanner source, capabilities, hot folders.</summary>
    public interface IInputSettingsScreen : IScreen
    {
    }

    /// <summary>Settings tab "Output": server, PDF/A, connectors.</summary>
    public interface IOutputSettingsScreen : IScreen
    {
    }

    /// <summary>Settings tab "Qualeto templates".</summary>
    public interface IQualetoTemplatesSettingsScreen : IScreen
    {
    }

    /// <summary>Settings tab "Profiles".</summary>
    public interface IProfilesSettingsScreen : IScreen
    {
    }

    /// <summary>Settings tab "Info": version, licence status, update check.</summary>
    public interface IInfoScreen : IScreen
    {
    }

    /// <summary>The upload settings page.</summary>
    public interface IUploadSettingsScreen : IScreen
    {
    }

    /// <summary>The regular-expression editor dialog.</summary>
    public interface IExpressionEditorScreen : IScreen
    {
    }

    /// <summary>The dialog that registers the client with the cloud.</summary>
    public interface IRegisterClient : IScreen
    {
    }

    /// <summary>The signing pad window.</summary>
    public interface ISigningScreen : IScreen
    {
    }

    /// <summary>The compare view of the toolbox.</summary>
    public interface ICompareScreen : IScreen
    {
    }

    /// <summary>The camera capture view.</summary>
    public interface ICameraScreen : IScreen
    {
    }

    /// <summary>A question answered in a text box.</summary>
    public interface IEditQuestionScreen : IScreen
    {
    }

    /// <summary>A question answered from a picklist.</summary>
    public interface IListQuestionScreen : IScreen
    {
    }

    /// <summary>A picklist question that also takes free text.</summary>
    public interface IEditListQuestionScreen : IScreen
    {
    }

    /// <summary>A question answered by browsing the server's folders.</summary>
    public interface IBrowseQuestionScreen : IScreen
    {
    }
}
