/*
 * Aquire returns an IDisposable, so it can be used in a using block.
 */
using System;

namespace Enterprise.Common.Threading
{
    public interface IGuard
    {
        IDisposable Aquire();
    }
}
