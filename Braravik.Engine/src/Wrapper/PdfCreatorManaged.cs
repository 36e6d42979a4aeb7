/*
 * Wraps a native PDF builder in a managed class that creates one native creator object, keeps its
 * handle, and forwards the two PDF generation calls to it. Like the image-processor wrapper, it
 * picks the Win32 or X64 library once, by pointer size. It then routes every call, including
 * DeletePdfCreator, through that choice. The parallel arrays and count travel unchanged to the
 * extern.
 */
using System;
using System.Runtime.InteropServices;

namespace Braravik.Engine.Wrapper
{
    /// <summary>
    /// Owns one native creator handle. Call DeletePdfCreator explicitly, because the class has no
    /// finalizer.
    /// </summary>
    internal class PdfCreatorManaged
    {
        /// <summary>
        /// Opaque handle from new_PdfCreator, passed back on every call.
        /// </summary>
        private readonly IntPtr _nativeInstance;
        private readonly bool _is32;

        /// <summary>
        /// Builds the native creator immediately, so loading the chosen DLL happens here.
        /// </summary>
        public PdfCreatorManaged()
        {
            // A pointer size of 4 bytes equals sizeof(int), giving the 32-bit path. An 8-byte
            // pointer gives the X64 path.
            if (IntPtr.Size == sizeof(int))
                _is32 = true;

            _nativeInstance = _is32 ? PdfCreatorNative32.new_PdfCreator() : PdfCreatorNative.new_PdfCreator();
        }

        /// <summary>
        /// The handle field is readonly and keeps its value after deletion, so the instance should
        /// not be used again afterwards.
        /// </summary>
        public void DeletePdfCreator()
        {
            if (_is32)
                PdfCreatorNative32.delete_PdfCreator(_nativeInstance);
            else
                PdfCreatorNative.delete_PdfCreator(_nativeInstance);
        }

        /// <summary>
        /// Takes parallel per-page arrays (image path, rotation, width, height, XML) plus count,
        /// and several single values. langOptions is a char, which P/Invoke without a CharSet
        /// marshals as one ANSI byte.
        /// </summary>
        public bool GenerateSearchablePdf
        (
            [param: MarshalAs(UnmanagedType.LPWStr)] string outputFileNamePath,
            [param: MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.LPWStr, SizeParamIndex = 4)] string[] imagePathList,
            String[] imageRotationList,
            int[] width,
            int[] height,
            [param: MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.LPWStr, SizeParamIndex = 4)] string[] singleXml2,
            int count,
            [param: MarshalAs(UnmanagedType.LPWStr)] string maskedList,
            int maskColor,
            [param: MarshalAs(UnmanagedType.LPWStr)] string highlightList,
            [param: MarshalAs(UnmanagedType.LPWStr)] string highlightPath,
            char langOptions,
            [param: MarshalAs(UnmanagedType.LPWStr)] string password,
            int ratio,
            bool withImage,
            bool flagLog
        )
        {
            // Returns the native bool, marshalled as a 4-byte BOOL by default.
            return _is32 ? PdfCreatorNative32.Generate_SearchablePdf(_nativeInstance, outputFileNamePath, imagePathList, imageRotationList, width, height, singleXml2, count, maskedList, maskColor, highlightList, highlightPath, langOptions, password, ratio, withImage, flagLog) : PdfCreatorNative.Generate_SearchablePdf(_nativeInstance, outputFileNamePath, imagePathList, imageRotationList, width, height, singleXml2, count, maskedList, maskColor, highlightList, highlightPath, langOptions, password, ratio, withImage, flagLog);
        }

        /// <summary>
        /// Smaller form of GenerateSearchablePdf, with no XML, masking or highlight inputs, only
        /// the parallel page arrays, count, password and log flag.
        /// </summary>
        public bool GenerateNonSearchablePdf(
            [param: MarshalAs(UnmanagedType.LPWStr)] string outputFileNamePath,
            [param: MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.LPWStr, SizeParamIndex = 4)] string[] imagePathList,
            string[] imageRotationList,
            int[] widthList,
            int[] heightList,
            int count,
            [param: MarshalAs(UnmanagedType.LPWStr)] string password,
            bool flagLog
        )
        {
            // Returns the native bool unchanged.
            return _is32 ? PdfCreatorNative32.Generate_NonSearchablePdf(_nativeInstance, outputFileNamePath, imagePathList, imageRotationList, widthList, heightList, count, password, flagLog) : PdfCreatorNative.Generate_NonSearchablePdf(_nativeInstance, outputFileNamePath, imagePathList, imageRotationList, widthList, heightList, count, password, flagLog);
        }
    }

    /// <summary>
    /// P/Invoke table for the 64-bit PDF DLL.
    /// </summary>
    internal class PdfCreatorNative
    {
        /// <summary>
        /// Relative path under NativeDlls\X64, resolved when the first extern here is called.
        /// </summary>
        private const string PdfCreatorDllName = @"NativeDlls\X64\Braravik.Engine.Pdf.dll";

        [DllImport(PdfCreatorDllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr new_PdfCreator();

        [DllImport(PdfCreatorDllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern void delete_PdfCreator(IntPtr instance);

        /// <summary>
        /// Strings marked LPWStr go out as UTF-16. imageRotationList has no MarshalAs, so its
        /// elements use the default ANSI string marshalling.
        /// </summary>
        [DllImport(PdfCreatorDllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool Generate_SearchablePdf(IntPtr instance, [In][MarshalAs(UnmanagedType.LPWStr)] string outputFileNamePath,
            [In][MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.LPWStr, SizeParamIndex = 4)] string[] imagePathList,
            String[] imageRotationList,
            int[] width,
            int[] height,
            [In][MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.LPWStr, SizeParamIndex = 4)] string[] singleXml2,
            int count,
            [In][MarshalAs(UnmanagedType.LPWStr)] string maskedList,
            int maskColor,
            [In][MarshalAs(UnmanagedType.LPWStr)] string highlightList,
            [In][MarshalAs(UnmanagedType.LPWStr)] string highlightPath,
            char langOptions,
            [In][MarshalAs(UnmanagedType.LPWStr)] string password,
            int ratio,
            bool withImage,
            bool flagLog);

        /// <summary>
        /// As in Generate_SearchablePdf, paths and password go as UTF-16, while the rotation
        /// strings use default marshalling.
        /// </summary>
        [DllImport(PdfCreatorDllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool Generate_NonSearchablePdf(IntPtr instance, [In][MarshalAs(UnmanagedType.LPWStr)] string outputFileNamePath,
            [In][MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.LPWStr, SizeParamIndex = 4)] string[] imagePathList,
            string[] imageRotationList,
            int[] widthList,
            int[] heightList,
            int count,
            [In][MarshalAs(UnmanagedType.LPWStr)] string password,
            bool flagLog);
    }
}
