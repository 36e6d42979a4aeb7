namespace ZallaLor.SystemTypes.Enums;

/// <summary>
/// Commonly used keys for the ISamSession bag
/// </summary>
public enum SessionBagId
{
    /// <summary>
    /// These values index the session bag, so reordering them changes the keys already stored.
    /// </summary>
    IpAddress,

    User,

    Client,

    ClientProtocolVersion,

    TemplateGuid,

    MetadataFileName,

    AppendedDocumentName,

    HostIpAddress,

    DocumentAppender
}
