namespace ZallaLor.SystemTypes.Enums;

/// <summary>
/// Enumeration to hold command identifiers for use in protocol comms
/// </summary>
public enum CommandId
{
    /// <summary>
    /// When there was an issue translating the request
    /// </summary>
    Unknown = 0,

    /// <summary>
    /// Used when the server sends an error message to the client, payload will contain the string message
    /// </summary>
    Error = 32768,

    /// <summary>
    /// Sets up a communication channel between the client and server.
    /// </summary>
    Connect = 32769,
    
    /// <summary>
    /// Terminates the communication channel.
    /// </summary>
    Disconnect = 32770,
    
    /// <summary>
    /// Check that the user identity and password match.
    /// </summary>
    Login = 32771,
    
    /// <summary>
    /// Request the list of templates
    /// </summary>
    ListTemplates = 32772,
    
    /// <summary>
    /// Request the template as an XML text blob.
    /// </summary>
    GetTemplate = 32773,
    
    /// <summary>
    /// Request the template logo or image as a blob of binary data.
    /// </summary>
    GetTemplateImage = 32774,

    /// <summary>
    /// Listed out of numeric order; its value 32789 falls between FtpFileUploaded and BrowseFolder.
    /// </summary>
    GetConvertedTemplateImage = 32789,
    
    /// <summary>
    /// Request the file timestamp of the user defined picklists.
    /// </summary>
    GetPickListTimestamp = 32775,
    
    /// <summary>
    /// Request the user defined picklist as an XML data set of key/value pairs.
    /// </summary>
    GetPickList = 32776,
    
    /// <summary>
    /// Check if Global metadata is enabled
    /// </summary>
    GlobalMetadataEnabled = 32777,
    
    /// <summary>
    /// Request global metadata as an XML data set.
    /// </summary>
    GetGlobalMetadata = 32778,
    
    /// <summary>
    /// Upload the document metadata. This is stored as an XML data set in a hidden field called METADATA.
    /// </summary>
    UploadDocumentMetadata = 32779,
    
    /// <summary>
    /// Uploads a multi or single page document.
    /// </summary>
    UploadDocument = 32780,
    
    /// <summary>
    /// Do nothing message, resets the communications time out timer.
    /// </summary>
    KeepAlive = 32781,

    /// <summary>
    /// Commands from here on have no summary; their names are all that describe them.
    /// </summary>
    UploadPages = 32782,
    
    CommitPages = 32783,

    DownloadFile = 32784,
    
    ExpandMetadataTag = 32785,

    GetFileTimeStamp = 32786,
    
    GetFtpDetails = 32787,
    
    FtpFileUploaded = 32788,

    BrowseFolder = 32790,

    GetCustomStrings = 32791,

    GetCustomStringsModificationDate = 32792,

    BrowsePicklist = 32793,

    /// <summary>
    /// The encryption toggles sit at the very top of the 16-bit range, away from the sequential
    /// command codes.
    /// </summary>
    DisableEncryption = 0xFFFE,
    
    EnableEncryption = 0xFFFF,
}
