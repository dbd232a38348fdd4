/*
 * COM-visible IUnknown interface with a fixed GUID whose TrySendTestEmail takes a recipients
 * string and returns a success flag.
 */
using System;

using System.Runtime.InteropServices;

namespace Enterprise.Common.Mailing
{
    [ComVisible(true)]
    [Guid("930DE7DC-1B4E-48B5-AB5E-1395041E5516")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IEmailAddressesTester
    {
        bool TrySendTestEmail(string toRecipients);
    }
}
