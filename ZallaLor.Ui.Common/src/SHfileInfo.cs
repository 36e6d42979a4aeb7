/*
 * Mirrors the Win32 SHFILEINFO layout so shell file data, the icon handle and names, can cross
 * interop.
 */
using System;
using System.Runtime.InteropServices;

namespace ZallaLor.Ui.Common
{
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
	public struct SHfileInfo
	{
		public IntPtr hIcon;
		public int iIcon;
		public uint dwAttributes;
		/// <summary>
		/// An inline 260-character buffer, not a string pointer.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
		public string szDisplayName;
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
		public string szTypeName;
	}
}
