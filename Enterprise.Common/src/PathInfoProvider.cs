/*
 * Reads a file's creation time as local time, failing with InvalidOperationException when no file
 * exists at the path.
 */
using System;
using System.IO;

namespace Enterprise.Common
{
    /// <summary>
    /// Reads file information from the file system.
    /// </summary>
    public sealed class PathInfoProvider : IPathInfoProvider
    {
        public DateTime GetLocalCreationTime(string path)
        {
            Guard.CheckNotEmpty(path, "path");

            // A directory path makes Exists false, so it is rejected like a missing file.
            var file = new FileInfo(path);
            Guard.CheckTrue<InvalidOperationException>(file.Exists, () => new InvalidOperationException("File '" + path + "' does not exist"));
            return file.CreationTime;
        }
    }
}
