using ZallaLor.SystemTypes.Interfaces;

namespace ZallaLor.Common
{
	/// <summary>
	/// Implements IPath by passing each call to System.IO.Path, which works on path strings alone
	/// without touching the disk.
	/// </summary>
	public class Path : IPath
	{
		#region IPath Members

	    public string GetPathRoot(string path)
		{
			return System.IO.Path.GetPathRoot(path);
		}

		public string GetExtension(string documentName)
		{
			return System.IO.Path.GetExtension(documentName);
		}

		public string GetFileName(string path)
		{
			return System.IO.Path.GetFileName(path);
		}

		public string GetFileNameWithoutExtension(string path)
		{
			return System.IO.Path.GetFileNameWithoutExtension(path);
		}

		public string GetDirectoryName(string path)
		{
			// Returns null for a root path or a null path.
			return System.IO.Path.GetDirectoryName(path);
		}

		public string Combine(string path1, string path2)
		{
			// A rooted path2 replaces path1 entirely.
			return System.IO.Path.Combine(path1, path2);
		}

		public string Combine(string path1, string path2, string path3)
		{
			return System.IO.Path.Combine(path1, path2, path3);
		}

		#endregion
	}
}
