using System;

namespace Enterprise.Common
{
    public interface IPathInfoProvider
    {
        /// <summary>
        /// Throws ArgumentException for a malformed path and InvalidOperationException for a missing file.
        /// </summary>
        DateTime GetLocalCreationTime(string path);
    }
}
