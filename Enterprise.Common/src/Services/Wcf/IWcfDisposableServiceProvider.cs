/*
 * Joins IWcfServiceProvider and IDisposable, adding no members of its own.
 */
using System;

namespace Enterprise.Common.Services.Wcf
{
    public interface IWcfDisposableServiceProvider : IWcfServiceProvider, IDisposable
    {
    }
}
