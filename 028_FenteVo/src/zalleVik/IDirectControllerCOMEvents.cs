/*
 * Declares twelve callbacks that are invoked through IDispatch by DispId. Each one receives a
 * DirectControllerCOM as ASender, and ten of them also carry an int result or percentage.
 */
namespace FenteVo.zalleVik
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// InterfaceType 2 is InterfaceIsIDispatch, so calls bind by the DispId values below rather
    /// than by method order. The Guid and TypeIdentifier let this embedded declaration be treated
    /// as the same type as the registered interface.
    /// </summary>
    [ComImport, InterfaceType((short) 2), TypeIdentifier, Guid("66A62D27-5114-4219-ACD6-8F2E3BB78D38")]
    public interface IDirectControllerCOMEvents
    {
        /// <summary>
        /// This is the only callback with an out value: the handler sets AResult to send an answer
        /// back to the caller.
        /// </summary>
        [DispId(0xce)]
        void OnBootLoaderRequest([In, MarshalAs(UnmanagedType.Interface)] DirectControllerCOM ASender, [In] bool AOpen, out bool AResult);
        [DispId(0xd0)]
        void OnCloseConnection([In, MarshalAs(UnmanagedType.Interface)] DirectControllerCOM ASender, [In] int AResult);
        [DispId(0xd2)]
        void OnCommObjRequest([In, MarshalAs(UnmanagedType.Interface)] DirectControllerCOM ASender);
        [DispId(0xd1)]
        void OnConnectionState([In, MarshalAs(UnmanagedType.Interface)] DirectControllerCOM ASender, [In] int AResult);
        [DispId(0xcf)]
        void OnOpenConnection([In, MarshalAs(UnmanagedType.Interface)] DirectControllerCOM ASender, [In] int AResult);
        /// <summary>
        /// Both read-result callbacks deliver their bytes in AData, alongside the int result.
        /// </summary>
        [DispId(0xd3)]
        void OnReadConfigResult([In, MarshalAs(UnmanagedType.Interface)] DirectControllerCOM ASender, [In] byte[] AData, [In] int AResult);
        [DispId(0xca)]
        void OnReadCommObjResult([In, MarshalAs(UnmanagedType.Interface)] DirectControllerCOM ASender, [In] byte[] AData, [In] int AResult);
        [DispId(0xcc)]
        void OnVerifyConfigResult([In, MarshalAs(UnmanagedType.Interface)] DirectControllerCOM ASender, [In] int AResult);
        [DispId(0xd4)]
        void OnWriteConfigResult([In, MarshalAs(UnmanagedType.Interface)] DirectControllerCOM ASender, [In] int AResult);
        [DispId(0xcd)]
        void OnWriteFirmwareResult([In, MarshalAs(UnmanagedType.Interface)] DirectControllerCOM ASender, [In] int AResult);
        [DispId(0xcb)]
        void OnWriteCommObjResult([In, MarshalAs(UnmanagedType.Interface)] DirectControllerCOM ASender, [In] int AResult);
        /// <summary>
        /// DispIds 0xc9 through 0xd4 (201 to 212) are each used once, so any callback added must
        /// take an unused id.
        /// </summary>
        [DispId(0xc9)]
        void OnPercent([In, MarshalAs(UnmanagedType.Interface)] DirectControllerCOM ASender, [In] int APercent);
    }
}
