/*
 * Declares the COM interface that a container uses to query and set an object's safety options for
 * each interface ID.
 */
using System;
using System.Runtime.InteropServices;

namespace BrataRex
{
    [ComImport, Guid("CB5BDC81-93C1-11CF-8F20-00805F2CD064"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown) ]
    interface IObjectSafety
    {
        /// <summary>
        /// PreserveSig returns the raw HRESULT as the Int32 result instead of throwing an exception
        /// on failure.
        /// </summary>
        [PreserveSig]
        Int32 GetInterfaceSafetyOptions(ref Guid riid, out Int32 pdwSupportedOptions, out Int32 pdwEnabledOptions);
	
        [PreserveSig]
        Int32 SetInterfaceSafetyOptions(ref Guid riid, Int32 dwOptionSetMask, Int32 dwEnabledOptions);
    }
}
