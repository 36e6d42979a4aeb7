/*
 * A COM view of an MSHTML style sheet, exposing only its CSS text as a BSTR property.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace mshtml
{
    [Guid("3050F2E3-98B5-11CF-BB82-00AA00BDCE0B")]
    [TypeIdentifier]
    [ComImport]
    public interface IHTMLStyleSheet
    {
        /// <summary>
        /// Getter and setter share one DispId, so both address the same dispatch property.
        /// </summary>
        [DispId(1014)]
        string cssText
        {
            [DispId(1014)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [DispId(1014)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            [param: In]
            [param: MarshalAs(UnmanagedType.BStr)]
            set;
        }
    }
}
