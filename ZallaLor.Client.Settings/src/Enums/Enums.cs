namespace ZallaLor.Client.Settings.Enums;

public enum CompositionUpload
{
    Save,
    DontSave,
    AlwaysAsk,
    CompositionAndQuestionnaire,
    // The upload of a template's composition in the background, image by image or batch by batch.
    xImageByXImage,
    xBatchByxBatch
}

/// <summary>
/// Values are powers of two, leaving room for flag-style combination; the int setting in
/// IQualetoTemplatesSettings holds these raw values.
/// </summary>
public enum BraravikEnginePerformance
{
    Low = 1,
    Medium = 2,
    High = 4
}

public enum FileExistsAction
{
    OverWrite,
    SaveWithIndex,
    Abort,
    AutoGenerateFileName
}

/// <summary>
/// Order matters if settings persist the ordinal; add new formats at the end.
/// </summary>
public enum SaveFormat
{
    SearchablePdf,
    Tiff,
    Pdf,
    Bmp,
    Docx,
    Xlsx,
    Jpeg,
    Png,
    // The workspace's further formats (PDF/A, searchable PDF/A, text, GIF) and "none chosen".
    PdfA,
    SearchablePdfA,
    Txt,
    Gif,
    None
}

/// <summary>
/// How the output settings have documents uploaded: from a watched folder, or by the upload screen.
/// </summary>
public enum UploadingMethod
{
    MethodWatch,
    MethodUpload
}

public enum UploadOption
{
    AllDocuments,
    SelectedDocuments,
    ComposedDocument,
    AllAndComposedDocuments
}
