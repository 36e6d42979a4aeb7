/*
 * Implements IFile by forwarding to System.IO.File and FileInfo, so code taking IFile reaches the
 * real file system.
 */
using System;
using ZallaLor.SystemTypes.Interfaces;

namespace ZallaLor.Common
{
	public class File : IFile
    {
        #region IFile Members

	    public bool Exists(string fileName)
		{
			return System.IO.File.Exists(fileName);
		}

	    public void Move(string sourceFileName, string destinationFileName)
		{
			System.IO.File.Move(sourceFileName, destinationFileName);
		}

	    public void Delete(string fileName)
		{
			System.IO.File.Delete(fileName);
		}

	    public DateTime GetFileModificationDate(string fileName)
		{
			// LastWriteTime is local time, not UTC.
			return new System.IO.FileInfo(fileName).LastWriteTime;
		}

		public long GetLength(string fileName)
		{
			// Length throws FileNotFoundException when the file does not exist.
			return new System.IO.FileInfo(fileName).Length;
		}

		#endregion
	}
}
