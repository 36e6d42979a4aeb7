/*
 * Contract for signing a destination document, given its length and a metadata file.
 */
#nullable disable
namespace ZallaLor.SystemTypes.Interfaces;

public interface IDocumentSecurity
{
    void SignFile(string destinationDocumentName, long documentLength, string metadataFile);
}
#nullable restore
