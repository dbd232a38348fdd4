/*
 * COM-visible IUnknown interface with a fixed GUID; GetService takes a service type name and
 * returns the object marshalled to COM as an IUnknown pointer.
 */
using System;

using System.Runtime.InteropServices;

namespace Enterprise.Common.Services
{
    [ComVisible(true)]
    [Guid("B97477C0-7BDA-43A3-9155-FE8BBC80202E")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IComProvider
    {
        [return: MarshalAs(UnmanagedType.IUnknown)]
        Object GetService(String serviceTypeName);
    }
}
