/*
 * Wraps a native image-processing library in one managed class that chooses between two matching
 * P/Invoke tables according to process bitness. The constructor creates a native processor object
 * and keeps its opaque handle. Every instance method passes that handle, plus its own arguments,
 * to the extern of the same purpose. It picks the Win32 or X64 DLL by a flag that is fixed at
 * construction. Text pointers from OcrImage or ZoneOcr and images from ProcessImage come back raw,
 * and are handed back to the native side through DisposeText and DisposeImage on the same
 * instance. Delete ends the native object, and the static SetLogPath needs no instance.
 */
using System;
using System.Runtime.InteropServices;
using Braravik.Engine.Models;

namespace Braravik.Engine.Wrapper
{
    /// <summary>
    /// Holds one native processor handle and sends each call to the DLL that matches the running
    /// process. The class has no finalizer and no IDisposable, so the native object lives until
    /// Delete is called explicitly.
    /// </summary>
    internal class ImageProcessorManaged
    {
        /// <summary>
        /// Opaque pointer returned by new_ProcessorNative. It is only ever passed back to the same
        /// DLL, never dereferenced here.
        /// </summary>
        private readonly IntPtr _nativeInstance;
        /// <summary>
        /// Set once in the constructor and read by every method, so one instance never mixes the
        /// two DLLs.
        /// </summary>
        private readonly bool _is32;

        /// <summary>
        /// Creating an instance already calls into native code, so it fails at this point if the
        /// matching DLL cannot be loaded.
        /// </summary>
        public ImageProcessorManaged()
        {
            // IntPtr.Size is 4 in a 32-bit process and 8 in a 64-bit one, and sizeof(int) is 4. So
            // 4 == 4 sets _is32 and selects the Win32 DLL, while 8 leaves it false and selects
            // X64.
            if (IntPtr.Size == sizeof(int))
                _is32 = true;

            // The handle must come from the same DLL that later calls use, which the shared _is32
            // flag guarantees.
            _nativeInstance = _is32 ? ImageProcessorNative32.new_ProcessorNative() : ImageProcessorNative.new_ProcessorNative();
        }

        /// <summary>
        /// Ends the native object. The field still holds the same pointer afterwards, so no other
        /// member of this instance should be called after Delete.
        /// </summary>
        public void Delete()
        {
            if (_is32)
                ImageProcessorNative32.delete_ProcessorNative(_nativeInstance);
            else
                ImageProcessorNative.delete_ProcessorNative(_nativeInstance);
        }

        /// <summary>
        /// Returns the native status code unchanged. Its meaning is defined by the native library,
        /// not checked here.
        /// </summary>
        public int Init()
        {
            return _is32 ? ImageProcessorNative32.ImgProInitialize(_nativeInstance) : ImageProcessorNative.ImgProInitialize(_nativeInstance);
        }

        /// <summary>
        /// Forwards a caller-owned pointer to the language value. The native call returns a bool,
        /// but this wrapper drops it and returns nothing.
        /// </summary>
        public void SetOcrLanguage(IntPtr language)
        {
            if (_is32)
                ImageProcessorNative32.Set_Ocr_Lang(_nativeInstance, language);
            else
                ImageProcessorNative.Set_Ocr_Lang(_nativeInstance, language);
        }

        /// <summary>
        /// Runs OCR on one image. outXmlText and outText receive native-allocated pointers that the
        /// caller reads and then passes to DisposeText. angle receives a float from the native
        /// side, and pdTimeCost is a caller pointer the native side may write to.
        /// </summary>
        public int OcrImage(IntPtr imgSource, Int32 pageNumber, bool xml, out IntPtr outXmlText, out float angle, Int32 features, IntPtr pdTimeCost, bool bXmlByWord, out IntPtr outText)
        {
            if (_is32)
                return ImageProcessorNative32.ImageProcess(_nativeInstance, imgSource, pageNumber, xml, out outXmlText, out angle, features, pdTimeCost, bXmlByWord, out outText);
            else
                return ImageProcessorNative.ImageProcess(_nativeInstance, imgSource, pageNumber, xml, out outXmlText, out angle, features, pdTimeCost, bXmlByWord, out outText);
        }

        /// <summary>
        /// Overload for a raw pixel buffer described by width, height, line width and bit count.
        /// lang is a managed string, which DllImport without a CharSet marshals as an ANSI string.
        /// The destination sizes and angle come back as out values.
        /// </summary>
        public int ImgAutoOrientation(IntPtr pucSrcImg, int lWidth, int lHeight, int lWidthLine, int lBitCount, string lang, IntPtr pucDstImg, out int lWidthDst, out int lHeightDst, out int lWidthLineDst, out float fAngle)
        {
            return _is32 ? ImageProcessorNative32.Orientation(_nativeInstance, pucSrcImg, lWidth, lHeight, lWidthLine, lBitCount, lang, pucDstImg, out lWidthDst, out lHeightDst, out lWidthLineDst, out fAngle) : ImageProcessorNative.Orientation(_nativeInstance, pucSrcImg, lWidth, lHeight, lWidthLine, lBitCount, lang, pucDstImg, out lWidthDst, out lHeightDst, out lWidthLineDst, out fAngle);
        }

        /// <summary>
        /// Overload that takes image pointers instead of explicit dimensions. It binds to the
        /// second Orientation extern by its shorter signature.
        /// </summary>
        public int ImgAutoOrientation(IntPtr pucSrcImg, IntPtr pucDstImg, out float fAngle)
        {
            return _is32 ? ImageProcessorNative32.Orientation(_nativeInstance, pucSrcImg, pucDstImg, out fAngle) : ImageProcessorNative.Orientation(_nativeInstance, pucSrcImg, pucDstImg, out fAngle);
        }

        /// <summary>
        /// Same buffer description as the long orientation overload, with a caller-supplied
        /// destination pointer. The int result is the native code, unchanged.
        /// </summary>
        public int TableDetection(IntPtr pucSrc, int lWidth, int lHeight, int lWidthLine, int lBitCount, IntPtr pucDst)
        {
            return _is32 ? ImageProcessorNative32.TableDetection(_nativeInstance, pucSrc, lWidth, lHeight, lWidthLine, lBitCount, pucDst) : ImageProcessorNative.TableDetection(_nativeInstance, pucSrc, lWidth, lHeight, lWidthLine, lBitCount, pucDst);
        }

        /// <summary>
        /// The wrapper neither allocates nor sizes the imageBoxes buffer; the pointer goes through
        /// unchanged.
        /// </summary>
        public void GetImagesCoordinations(IntPtr imageBoxes)
        {
            if (_is32)
                ImageProcessorNative32.GetLogoImageLocation(_nativeInstance, imageBoxes);
            else
                ImageProcessorNative.GetLogoImageLocation(_nativeInstance, imageBoxes);
        }

        /// <summary>
        /// imgRst is filled as a BraravikImage struct by the native side. Pass it to DisposeImage
        /// on this same instance when done.
        /// </summary>
        public int ProcessImage(IntPtr imgSrc, Int32 iFeatures, out BraravikImage imgRst, IntPtr pdTimeCost)
        {
            return _is32 ? ImageProcessorNative32.Img_Pure_Process(_nativeInstance, imgSrc, iFeatures, out imgRst, pdTimeCost) : ImageProcessorNative.Img_Pure_Process(_nativeInstance, imgSrc, iFeatures, out imgRst, pdTimeCost);
        }

        /// <summary>
        /// Only stores parameters in the native object. They take effect in later processing calls
        /// on this instance.
        /// </summary>
        public void ConfigureDotRemoval(Int32 iMinWidth, Int32 iMaxWidth, Int32 iMinHeight, Int32 iMaxHeight, bool bBackgroundWhite)
        {
            if (_is32)
                ImageProcessorNative32.Set_Dot_Removal_Para(_nativeInstance, iMinWidth, iMaxWidth, iMinHeight, iMaxHeight, bBackgroundWhite);
            else
                ImageProcessorNative.Set_Dot_Removal_Para(_nativeInstance, iMinWidth, iMaxWidth, iMinHeight, iMaxHeight, bBackgroundWhite);
        }
        /// <summary>
        /// Like ConfigureDotRemoval, this stores settings on the native instance for later calls
        /// rather than processing anything.
        /// </summary>
        public void ConfigureLineDetection(Int32 iLineType, Int32 iMinLineX, Int32 iMinLineY)
        {
            if (_is32)
                ImageProcessorNative32.Set_Line_Detection_Para(_nativeInstance, iLineType, iMinLineX, iMinLineY);
            else
                ImageProcessorNative.Set_Line_Detection_Para(_nativeInstance, iLineType, iMinLineX, iMinLineY);
        }
        /// <summary>
        /// Passed by ref so the native release can update the caller's struct in place.
        /// </summary>
        public void DisposeImage(ref BraravikImage imgSrc)
        {
            if (_is32)
                ImageProcessorNative32.ReleaseImage(_nativeInstance, ref imgSrc);
            else
                ImageProcessorNative.ReleaseImage(_nativeInstance, ref imgSrc);
        }

        /// <summary>
        /// outText is native-allocated and must be returned through DisposeText.
        /// </summary>
        public int ZoneOcr(IntPtr pucSrcImg, int iWidth, int iHeight, int iWidthLine, int iBitCount, int iWidthOrg, int iHeightOrg, out IntPtr outText)
        {
            return _is32 ? ImageProcessorNative32.ZoneOCR(_nativeInstance, pucSrcImg, iWidth, iHeight, iWidthLine, iBitCount, iWidthOrg, iHeightOrg, out outText) : ImageProcessorNative.ZoneOCR(_nativeInstance, pucSrcImg, iWidth, iHeight, iWidthLine, iBitCount, iWidthOrg, iHeightOrg, out outText);
        }

        /// <summary>
        /// The native bool is marshalled as a 4-byte Win32 BOOL, which is the default for bool in
        /// P/Invoke.
        /// </summary>
        public bool FindTable()
        {
            return _is32 ? ImageProcessorNative32.FindTable(_nativeInstance) : ImageProcessorNative.FindTable(_nativeInstance);
        }

        /// <summary>
        /// Takes the pointer by ref, so the native side can change the caller's variable after
        /// release.
        /// </summary>
        public void DisposeText(ref IntPtr outText)
        {
            if(_is32)
                ImageProcessorNative32.ReleaseTextChar(_nativeInstance, ref outText);
            else
                ImageProcessorNative.ReleaseTextChar(_nativeInstance, ref outText);
        }

        /// <summary>
        /// Returns the native count unchanged.
        /// </summary>
        public int GetImageCount()
        {
            return _is32 ? ImageProcessorNative32.GetLogoImageNum(_nativeInstance) : ImageProcessorNative.GetLogoImageNum(_nativeInstance);
        }

        /// <summary>
        /// Static because it needs no processor handle, so it cannot use _is32 and repeats the same
        /// pointer-size test.
        /// </summary>
        public static void SetLogPath(IntPtr logDir)
        {
            if (IntPtr.Size == sizeof(int))
                ImageProcessorNative32.SetLogPath(logDir);
            else
                ImageProcessorNative.SetLogPath(logDir);
        }
    }

    /// <summary>
    /// P/Invoke table for the 64-bit DLL. Its members mirror ImageProcessorNative32 one for one.
    /// </summary>
    internal class ImageProcessorNative
    {
        /// <summary>
        /// Relative path under NativeDlls, resolved by the runtime's DLL search when the first
        /// extern here is called.
        /// </summary>
        private const string ImageProcessorDllName = @"NativeDlls\X64\Braravik.Engine.ImageProcessor.dll";

        [DllImport(ImageProcessorDllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr new_ProcessorNative();

        [DllImport(ImageProcessorDllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern void delete_ProcessorNative(IntPtr instance);

        [DllImport(ImageProcessorDllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 ImgProInitialize(IntPtr instance);

        /// <summary>
        /// Returns bool, which ImageProcessorManaged.SetOcrLanguage ignores.
        /// </summary>
        [DllImport(ImageProcessorDllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool Set_Ocr_Lang(IntPtr instance, IntPtr language);

        /// <summary>
        /// Three out parameters are written by native code. The two IntPtr outputs point to native
        /// memory.
        /// </summary>
        [DllImport(ImageProcessorDllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 ImageProcess(IntPtr instance, IntPtr imgSrc, Int32 pageNumber, bool xml, out IntPtr outXmlText, out float angle, Int32 features, IntPtr pdTimeCost, bool bXmlByWord, out IntPtr outText);

        [DllImport(ImageProcessorDllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 RegionDetection(IntPtr instance, IntPtr pucSrcImg, Int32 lWidth, Int32 lHeight, Int32 lWidthLine, Int32 lBitCount, int iWidthOrg, int iHeightOrg, out IntPtr outText);

        /// <summary>
        /// lang is marshalled as ANSI, because no CharSet is given.
        /// </summary>
        [DllImport(ImageProcessorDllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 Orientation(IntPtr instance, IntPtr pucSrcImg, int lWidth, int lHeight, int lWidthLine, int lBitCount, string lang, IntPtr pucDstImg, out int lWidthDst, out int lHeightDst, out int lWidthLineDst, out float fAngle);
        /// <summary>
        /// The overload is chosen by parameter count, so both externs bind to the same entry point
        /// name, Orientation.
        /// </summary>
        [DllImport(ImageProcessorDllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 Orientation(IntPtr instance, IntPtr pucSrcImg, IntPtr pucDstImg, out float fAngle);

        /// <summary>
        /// Takes a ref IntPtr, so the native side receives the address of the caller's pointer
        /// variable.
        /// </summary>
        [DllImport(ImageProcessorDllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern void ReleaseTextChar(IntPtr instance, ref IntPtr outText);
        
        [DllImport(ImageProcessorDllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 TableDetection(IntPtr instance, IntPtr pucSrc, Int32 lWidth, Int32 lHeight, Int32 lWidthLine, Int32 lBitCount, IntPtr pucDst);

        /// <summary>
        /// SizeParamIndex 6 counts from instance at 0, so it names iNumber, and the returned array
        /// length is taken from that out value.
        /// </summary>
        [DllImport(ImageProcessorDllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 Barcode_1D_Detection(IntPtr instance, IntPtr pucSrc, Int32 lWidth, Int32 lHeight, int lWidthLine, int lBitCount, out int iNumber, [Out][MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.Struct, SizeParamIndex = 6)] out PdfImageArray[] images);
        
        /// <summary>
        /// Takes the array and count from Barcode_1D_Detection back to the native side.
        /// </summary>
        [DllImport(ImageProcessorDllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern void ReleaseBitmapImage(IntPtr instance, PdfImageArray[] barcodes, Int32 iNumber);

        /// <summary>
        /// The struct comes back by value through out, and ReleaseImage later takes it by ref.
        /// </summary>
        [DllImport(ImageProcessorDllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 Img_Pure_Process(IntPtr instance, IntPtr imgSrc, Int32 iFeatures, out BraravikImage imgRst, IntPtr pdTimeCost);
        
        [DllImport(ImageProcessorDllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern void Set_Dot_Removal_Para(IntPtr instance, int iMinWidth, int iMaxWidth, int iMinHeight, int iMaxHeight, bool bBackgroundWhite);
        
        [DllImport(ImageProcessorDllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern void Set_Line_Detection_Para(IntPtr instance, int iLineType, int iMinLineX, int iMinLineY);

        /// <summary>
        /// ref lets the native side both read and modify the struct passed in.
        /// </summary>
        [DllImport(ImageProcessorDllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern void ReleaseImage(IntPtr instance, ref BraravikImage imgSrc);
        
        [DllImport(ImageProcessorDllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 GetLogoImageNum(IntPtr instance);
        
        /// <summary>
        /// imgBox is a raw pointer with no size argument, so its extent is not known to the
        /// marshaller.
        /// </summary>
        [DllImport(ImageProcessorDllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern void GetLogoImageLocation(IntPtr instance, IntPtr imgBox);

        [DllImport(ImageProcessorDllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool FindTable(IntPtr instance);

        [DllImport(ImageProcessorDllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int ZoneOCR(IntPtr instance, IntPtr imgSrc, int iWidth, int iHeight, int iWidthLine, int iBitCount, int iWidthOrg, int iHeightOrg, out IntPtr outText);

        [DllImport(ImageProcessorDllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetLogPath(IntPtr logPath);
    }
    /// <summary>
    /// P/Invoke table for the 32-bit DLL, chosen when IntPtr.Size is 4. It has the same members as
    /// ImageProcessorNative.
    /// </summary>
    internal class ImageProcessorNative32
    {
        /// <summary>
        /// Differs from the X64 table only in this folder, so a process of either bitness finds a
        /// DLL built for it.
        /// </summary>
        private const string ImageProcessorDllName = @"NativeDlls\Win32\Braravik.Engine.ImageProcessor.dll";

        [DllImport(ImageProcessorDllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr new_ProcessorNative();

        [DllImport(ImageProcessorDllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern void delete_ProcessorNative(IntPtr instance);

        [DllImport(ImageProcessorDllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 ImgProInitialize(IntPtr instance);

        [DllImport(ImageProcessorDllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool Set_Ocr_Lang(IntPtr instance, IntPtr language);

        /// <summary>
        /// Same signature as the X64 ImageProcess. IntPtr widths follow the process, so the
        /// pointers here are 4 bytes.
        /// </summary>
        [DllImport(ImageProcessorDllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 ImageProcess(IntPtr instance, IntPtr imgSrc, Int32 pageNumber, bool xml, out IntPtr outXmlText, out float angle, Int32 features, IntPtr pdTimeCost, bool bXmlByWord, out IntPtr outText);

        [DllImport(ImageProcessorDllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 RegionDetection(IntPtr instance, IntPtr pucSrcImg, Int32 lWidth, Int32 lHeight, Int32 lWidthLine, Int32 lBitCount, int iWidthOrg, int iHeightOrg, out IntPtr outText);

        [DllImport(ImageProcessorDllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 Orientation(IntPtr instance, IntPtr pucSrcImg, int lWidth, int lHeight, int lWidthLine, int lBitCount, string lang, IntPtr pucDstImg, out int lWidthDst, out int lHeightDst, out int lWidthLineDst, out float fAngle);
        [DllImport(ImageProcessorDllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 Orientation(IntPtr instance, IntPtr pucSrcImg, IntPtr pucDstImg, out float fAngle);

        [DllImport(ImageProcessorDllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern void ReleaseTextChar(IntPtr instance, ref IntPtr outText);

        [DllImport(ImageProcessorDllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 TableDetection(IntPtr instance, IntPtr pucSrc, Int32 lWidth, Int32 lHeight, Int32 lWidthLine, Int32 lBitCount, IntPtr pucDst);

        /// <summary>
        /// Same SizeParamIndex 6 as the X64 declaration, naming iNumber as the array length.
        /// </summary>
        [DllImport(ImageProcessorDllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 Barcode_1D_Detection(IntPtr instance, IntPtr pucSrc, Int32 lWidth, Int32 lHeight, int lWidthLine, int lBitCount, out int iNumber, [Out][MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.Struct, SizeParamIndex = 6)] out PdfImageArray[] images);

        [DllImport(ImageProcessorDllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern void ReleaseBitmapImage(IntPtr instance, PdfImageArray[] barcodes, Int32 iNumber);

        [DllImport(ImageProcessorDllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 Img_Pure_Process(IntPtr instance, IntPtr imgSrc, Int32 iFeatures, out BraravikImage imgRst, IntPtr pdTimeCost);

        [DllImport(ImageProcessorDllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern void Set_Dot_Removal_Para(IntPtr instance, int iMinWidth, int iMaxWidth, int iMinHeight, int iMaxHeight, bool bBackgroundWhite);

        [DllImport(ImageProcessorDllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern void Set_Line_Detection_Para(IntPtr instance, int iLineType, int iMinLineX, int iMinLineY);

        [DllImport(ImageProcessorDllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern void ReleaseImage(IntPtr instance, ref BraravikImage imgSrc);

        [DllImport(ImageProcessorDllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 GetLogoImageNum(IntPtr instance);

        [DllImport(ImageProcessorDllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern void GetLogoImageLocation(IntPtr instance, IntPtr imgBox);

        [DllImport(ImageProcessorDllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool FindTable(IntPtr instance);

        [DllImport(ImageProcessorDllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int ZoneOCR(IntPtr instance, IntPtr imgSrc, int iWidth, int iHeight, int iWidthLine, int iBitCount, int iWidthOrg, int iHeightOrg, out IntPtr outText);
        
        [DllImport(ImageProcessorDllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetLogPath(IntPtr logPath);
    }
}
