/*
 * Abstracts directory operations: checking existence, creating directories, listing subdirectories
 * and files, and deleting directories.
 */
#nullable disable
using System.Collections.Generic;
using System.IO;

namespace ZallaLor.SystemTypes.Interfaces;

public interface IDirectory
{
    bool Exists(string path);
    
    DirectoryInfo CreateDirectory(string path);
    
    /// <summary>
    /// searchOption picks the top directory only or every subdirectory.
    /// </summary>
    IEnumerable<string> GetDirectories(string path, string searchPattern, SearchOption searchOption);
    
    IEnumerable<string> GetFiles(string path, string searchPattern, SearchOption searchOption);
    
    void DeleteDirectory(string path);
}
#nullable restore
