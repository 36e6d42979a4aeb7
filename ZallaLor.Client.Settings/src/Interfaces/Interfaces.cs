using Qualeto.Connectors;
using ZallaLor.Client.Common;
using ZallaLor.Client.Settings.Enums;
using ZallaLor.SystemTypes.Interfaces;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Security;
using System.Threading.Tasks;
using System.Windows.Media;
using System.Xml.Linq;

namespace ZallaLor.Client.Settings.Interfaces;

/// <summary>
/// Templates, profiles and server settings share ISettings, ISavable and IVersion so each can be
/// saved and versioned independently.
/// </summary>
public interface IQualetoTemplatesSettings : ISettings, ISavable, IVersion
{
    ObservableCollection<QualetoTemplateBase> QualetoTemplates { get; set; }

    /// <summary>
    /// Null means no template is selected; callers must check before use.
    /// </summary>
    QualetoTemplateBase? SelectedTemplate { get; set; }

    bool UploadInBackground { get; set; }

    /// <summary>
    /// Raw int rather than the enum, so a stored value outside Low, Medium or High is not rejected
    /// here.
    /// </summary>
    int BraravikEnginePerformance { get; set; }

    /// <summary>
    /// Worker threads the engine's document processor runs with.
    /// </summary>
    int NoOfThreads { get; set; }

    bool ShowDocumentsUploadingScreen { get; set; }
}

/// <summary>
/// The three watched folders are numbered slots: AutoLoadFolder, AutoLoadFilter,
/// AutoLoadFolderEnabled, AutoLoadExistingDocuments and DeleteDocumentFromHotFolderWhenRemoved with
/// the same suffix describe one folder, so change them together.
/// </summary>
public interface ICapturePackSettings : ISettings, ISavable, IVersion
{
    CapturePackType CapturePackType { get; set; }

    bool ClearAnsweredQuestions { get; set; }

    bool ClearLoadedScannedDocuments { get; set; }

    bool AutoLoadFolderEnabled { get; set; }

    bool AutoLoadFolderEnabled2 { get; set; }

    bool AutoLoadFolderEnabled3 { get; set; }

    bool AutoLoadExistingDocuments { get; set; }

    bool AutoLoadExistingDocuments2 { get; set; }

    bool AutoLoadExistingDocuments3 { get; set; }

    bool DeleteDocumentFromHotFolderWhenRemoved { get; set; }

    bool DeleteDocumentFromHotFolderWhenRemoved2 { get; set; }

    bool DeleteDocumentFromHotFolderWhenRemoved3 { get; set; }

    string? AutoLoadFolder { get; set; }

    string? AutoLoadFolder2 { get; set; }

    string? AutoLoadFolder3 { get; set; }

    string? CompositionDefaultFolder { get; set; }

    string? AutoLoadFilter { get; set; }

    string? AutoLoadFilter2 { get; set; }

    string? AutoLoadFilter3 { get; set; }

    string? OutlookPluginExcludedExtensions { get; set; }

    string? OutlookPluginExcludedFiles { get; set; }

    ShellUploadCompleteOption ShellUploadCompleteOption { get; set; }

    bool AutoSelectedLastTemplate { get; set; }

    bool AutoDeleteUploadedDocuments { get; set; }

    bool HideUploadScreen { get; set; }

    /// <summary>
    /// Used with AutoSelectedLastTemplate to restore the previous template; null or stale values
    /// must be tolerated.
    /// </summary>
    string? LastTemplateGuid { get; set; }

    string? LastFileOpenLocation { get; set; }

    CompositionUpload CompositionUploadSettingValue { get; set; }

    SaveFormat SaveFormatSettingValue { get; set; }

    /// <summary>
    /// The scanner properties repeat those on IInputSettings; an implementation of both must keep
    /// them consistent.
    /// </summary>
    bool AutoSelectTwainSourceEnabled { get; set; }

    string? TwainSource { get; set; }

    bool SuppressDriverUi { get; set; }

    int SourceId { get; set; }

    string ExecFileName { get; set; }

    string ImageFileFormat { get; set; }

    bool UseDeviceCapabilities { get; set; }

    bool DefaultOrScanProfiles { get; set; }

    string? ScanSize { get; set; }

    string? ScanResolution { get; set; }

    string? ScanOrientation { get; set; }

    string? ScanSides { get; set; }

    string? ScanColor { get; set; }

    bool UseADF { get; set; }

    string? ScanType { get; set; }
}

/// <summary>
/// Password is a plain string here, unlike the SecureString in IUserSessionSettings.
/// </summary>
public interface IConcurrentSessionSettings : ISettings, ISavable, IVersion
{
    string Username { get; set; }

    string Password { get; set; }

    string Url { get; set; }

    string LicenseHolderObjectId { get; set; }

    ConcurrentLicenseServer? GetServer();

    ConcurrentLicenseSession? GetCurrentSession();
}

public interface IExpressionItem
{
    string? Content { get; set; }

    string? Description { get; set; }

    bool IsRegex { get; set; }
}

public interface IExpressionStore : ISettings, ISavable, IVersion
{
    ObservableCollection<ExpressionItem> RedactionExpressions { get; set; }
}

public interface IInfoSettings : ISettings, ISavable, IVersion
{
    string ServerAddress { get; set; }

    /// <summary>
    /// Whether the client takes its licence from the concurrent-licence server (the Info page's concurrent
    /// installation).
    /// </summary>
    bool UseAsJack { get; set; }

    /// <summary>
    /// Names of the OCR languages the engine knows.
    /// </summary>
    IEnumerable<string> GetOcrProfiles();
}

/// <summary>
/// HotFolders replaces the fixed numbered folder slots of ICapturePackSettings with a list of any
/// length.
/// </summary>
public interface IInputSettings : ISettings, ISavable, IVersion
{
    ObservableCollection<HotFolderBase> HotFolders { get; set; }

    bool AutoSelectTwainSourceEnabled { get; set; }

    string? TwainSource { get; set; }

    bool SuppressDriverUi { get; set; }

    int SourceId { get; set; }

    string ExecFileName { get; set; }

    string ImageFileFormat { get; set; }

    bool UseDeviceCapabilities { get; set; }

    bool DefaultOrScanProfiles { get; set; }

    string? ScanSize { get; set; }

    string? ScanResolution { get; set; }

    string? ScanOrientation { get; set; }

    string? ScanSides { get; set; }

    string? ScanColor { get; set; }

    bool UseADF { get; set; }

    string? ScanType { get; set; }

    string? OutlookPluginExcludedExtensions { get; set; }

    string? OutlookPluginExcludedFiles { get; set; }

    /// <summary>
    /// Folders and extensions (with the dot) whose scanned-in files are not taken in; stored ";"-separated.
    /// </summary>
    string[]? ExcludedDirectories { get; set; }

    string[]? ExcludedExtensions { get; set; }

    bool InputMethodIsCamera { get; set; }

    /// <summary>
    /// True to empty the composition once it is saved.
    /// </summary>
    bool ClearCompositionAfterSave { get; set; }

    /// <summary>
    /// The input settings as they are stored now (these when none are stored).
    /// </summary>
    Task<IInputSettings> ReadSettings();

    string? LastFileOpenLocation { get; set; }

    /// <summary>
    /// Folder, under the client's directory, the scanner library works in; empty means the client's
    /// directory itself.
    /// </summary>
    string? TargetFolder { get; set; }

    /// <summary>
    /// Sources (names separated by ";") whose multi-page scans run in legacy mode, with the driver's own
    /// dialog.
    /// </summary>
    string? MultiPageScanningLegacySources { get; set; }

    bool MultiPageScanningLegacy(string? twainSource);
}

public interface IOutputSettings : ISettings, ISavable, IVersion
{
    string? SvServerAddress { get; set; }

    /// <summary>
    /// Port and timeout are plain ints with no range enforced by the contract.
    /// </summary>
    int SvServerPort { get; set; }

    int SvTimeout { get; set; }

    bool SvUseSsl { get; set; }

    bool HideOpenButton { get; set; }

    string? LastTemplateGuid { get; set; }

    bool AutoSelectedLastTemplate { get; set; }

    /// <summary>
    /// Whether the client shows whom it is logged in as.
    /// </summary>
    bool ShowLoggedInAs { get; set; }

    IConnectors? Connectors { get; set; }

    IConnectorsContainer? ConnectorsContainer { get; set; }

    /// <summary>
    /// Raw XML root, letting connector data be read or written without a typed model.
    /// </summary>
    XElement? RootElement { get; set; }

    /// <summary>
    /// What an upload of documents records and how it runs: the index of the template last chosen, the group of
    /// templates, the composition mode (0 merges the answers of the loaded files) and the uploading method.
    /// </summary>
    int LastTemplateSelected { get; set; }

    string? GroupType { get; set; }

    int CompositionMode { get; set; }

    UploadingMethod UploadingMethod { get; set; }
}

/// <summary>
/// Persist stores a value, Clear removes it, and Exists reports whether one is stored; GetInstance
/// returns T whether or not Exists is true, so its result on an empty store depends on the
/// implementation.
/// </summary>
public interface IPersistence<T>
{
    bool Exists { get; }

    void Persist(T value);

    void Clear();

    T GetInstance();
}

public interface IProfilesSettings : ISettings, ISavable, IVersion
{
    ObservableCollection<QualetoProfileBase> QualetoProfiles { get; set; }

    QualetoProfileBase? SelectedProfile { get; set; }
}

public interface IRedaction : IExpressionItem
{
    SolidColorBrush ColorBrush { get; set; }
}

public interface ISvServerSettings : ISettings, ISavable, IVersion
{
    string? ServerAddress { get; set; }

    int ServerPort { get; set; }

    int Timeout { get; set; }

    bool UseSsl { get; set; }

    bool HideOpenButton { get; set; }
}

public interface ITransparentColorRedaction : IRedaction, IExpressionItem
{
    /// <summary>
    /// A float opacity; the accepted range is left to the implementation, as is when SetColor and
    /// SetTransparency apply it to ColorBrush.
    /// </summary>
    float Transparency { get; set; }

    void SetColor();

    void SetTransparency();
}

public interface IUbunyeEngineSettings : ISettings, ISavable, IVersion
{
    bool Binarization { get; set; }

    bool DeleteBorder { get; set; }

    bool DeleteEmptyPages { get; set; }

    bool DeleteWhiteSpace { get; set; }

    bool Orientation { get; set; }

    bool Deskew { get; set; }

    bool Denoise { get; set; }

    bool Smoothing { get; set; }

    bool DotRemoval { get; set; }

    bool PunchHoleRemoval { get; set; }

    bool InvertText { get; set; }

    bool LineRemoval { get; set; }

    string? OcrLanguage { get; set; }

    bool IsPdfEnabled { get; set; }

    bool IsSearchablePdf { get; set; }

    /// <summary>
    /// The Ld values configure line removal and the Dr values dot removal; they matter only when
    /// LineRemoval or DotRemoval is on.
    /// </summary>
    int LdLineType { get; set; }

    int LdMinHeight { get; set; }

    int LdMinLength { get; set; }

    int DrMinWidth { get; set; }

    int DrMaxWidth { get; set; }

    int DrMinHeight { get; set; }

    int DrMaxHeight { get; set; }

    bool DrBackgroundWhite { get; set; }

    /// <summary>
    /// Applies the boolean clean-up flags to the engine; call it after changing them.
    /// </summary>
    void SetImageProcerssingFeatures();
}

public interface IUserSessionSettings : ISettings, ISavable, IVersion
{
    string? Username { get; set; }

    /// <summary>
    /// Null means no password has been captured for the session.
    /// </summary>
    SecureString? Password { get; set; }

    /// <summary>
    /// The saved user's name as shown to the user.
    /// </summary>
    string? DisplayName { get; set; }
}
