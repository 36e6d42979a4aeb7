/*
 * Disposable contract that appends a source file to a destination file.
 */
#nullable disable
using System;

namespace ZallaLor.SystemTypes.Interfaces;

public interface IDocumentAppender : IDisposable
{
    void Append(string sourceFile, string destinationFile);
}
#nullable restore
