/*
 * Declares cdecl P/Invoke entry points into a native PDF library: new_PdfCreator returns an
 * instance handle, which is passed as the first argument to either Generate function and finally
 * to delete_PdfCreator.
 */
using System;
using System.Runtime.InteropServices;

namespace Braravik.Engine.Wrapper
{
    internal class PdfCreatorNative32
    {
        /// <summary>
        /// The runtime loads this relative path on the first call to any function here, so a
        /// missing library only surfaces as an error at that first call.
        /// </summary>
        private const string PdfCreatorDllName = @"NativeDlls\Win32\Braravik.Engine.Pdf.dll";

        [DllImport(PdfCreatorDllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr new_PdfCreator();

        [DllImport(PdfCreatorDllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern void delete_PdfCreator(IntPtr instance);

        /// <summary>
        /// Parameters marked LPWStr go across as UTF-16 wide strings, and the bool result marshals
        /// by default as a 4-byte Win32 BOOL.
        /// </summary>
        [DllImport(PdfCreatorDllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool Generate_SearchablePdf(IntPtr instance, [MarshalAs(UnmanagedType.LPWStr)] string outputFileNamePath, [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.LPWStr, SizeParamIndex = 4)] string[] imagePathList, string[] imageRotationList, int[] width, int[] height, [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.LPWStr, SizeParamIndex = 4)] string[] singleXml2, int count, [MarshalAs(UnmanagedType.LPWStr)] string maskedList, Int32 maskColor, [MarshalAs(UnmanagedType.LPWStr)] string highlightList, [MarshalAs(UnmanagedType.LPWStr)] string highlightPath, System.Char langOptions, [MarshalAs(UnmanagedType.LPWStr)] string password, int ratio, bool withImage, bool flagLog);

        [DllImport(PdfCreatorDllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool Generate_NonSearchablePdf(IntPtr instance, [MarshalAs(UnmanagedType.LPWStr)] string outputFileNamePath, [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.LPWStr, SizeParamIndex = 4)] string[] imagePathList, string[] imageRotationList, int[] widthList, int[] heightList, int count, [MarshalAs(UnmanagedType.LPWStr)] string password, bool flagLog);
    }
}
