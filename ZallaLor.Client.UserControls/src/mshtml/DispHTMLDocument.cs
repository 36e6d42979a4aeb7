/*
 * A dispatch-only COM view of an MSHTML document with two members, called late-bound through their
 * DispIds: one creates a style sheet, the other finds elements by tag name.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace mshtml
{
    [TypeIdentifier]
    [Guid("3050F55F-98B5-11CF-BB82-00AA00BDCE0B")]
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface DispHTMLDocument
    {
        /// <summary>
        /// PreserveSig hands back the COM result as it is, rather than turning a failing HRESULT
        /// into an exception.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(1071)]
        [return: MarshalAs(UnmanagedType.Interface)]
        IHTMLStyleSheet createStyleSheet([In] [MarshalAs(UnmanagedType.BStr)] string bstrHref = "", [In] int lIndex = -1);

        [DispId(1087)]
        [return: MarshalAs(UnmanagedType.Interface)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        IHTMLElementCollection getElementsByTagName([In][MarshalAs(UnmanagedType.BStr)] string v);
    }
}
