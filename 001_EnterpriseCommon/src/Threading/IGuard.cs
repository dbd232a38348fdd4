using System;

namespace Enterprise.Common.Threading
{
    public interface IGuard
    {
        /// <summary>
        /// Aquire is spelled this way in the contract; renaming it breaks implementers.
        /// </summary>
        IDisposable Aquire();
    }
}
