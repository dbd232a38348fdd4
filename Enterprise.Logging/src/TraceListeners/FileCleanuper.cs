/*
 * Enforces count and total-size limits on one shared file list by deleting the oldest files. A
 * check runs once in the constructor and again, synchronously, each time the list raises
 * ItemAdded. Each check deletes the file with the earliest CreationTime, rereads the list and
 * repeats until neither limit is exceeded. A limit of zero or less switches that limit off.
 */
using System;
using System.Linq;
using Enterprise.Common;
using Enterprise.Common.Threading;

namespace Enterprise.Logging.TraceListeners
{
    /// <summary>
    /// Cleans up old log files when the maximum file count/size is reached.
    /// Works in scope of one directory.
    /// </summary>
    [Concurrent]
    internal sealed class FileCleanuper
    {
        private readonly IFileList _list;
        private readonly int _fileCountLimit;
        private readonly int _fileSizeLimitInMb;

        public FileCleanuper(IFileList list, int fileCountLimit, int fileSizeLimitInMb)
        {
            Guard.CheckNotNull(list, "list");
            this._list = list;
            this._fileCountLimit = fileCountLimit;
            this._fileSizeLimitInMb = fileSizeLimitInMb;
            this._list.ItemAdded += _ => this.PerformCheck();
            this.PerformCheck();
        }

        private void PerformCheck()
        {
            // An IOException or UnauthorizedAccessException, for example from File.Delete, ends
            // the pass silently. DeleteOne removes a descriptor only after its file is deleted, so
            // a file that fails to delete stays listed and is tried again on the next check.
            try
            {
                var fileSet = this.GetCurrentFileSet();
                // Example: with a count limit of 10 and 12 listed files, the two oldest are
                // deleted in two passes, with the list reread after each.
                while (this.ShouldDeleteFile(fileSet))
                {
                    // FirstOrDefault yields null only for an empty list, which ends the check.
                    var toDelete = fileSet.OrderBy(descriptor => descriptor.CreationTime).FirstOrDefault();
                    if (toDelete == null)
                    {
                        return;
                    }
                    this.DeleteOne(toDelete);
                    fileSet = this.GetCurrentFileSet();
                }
            }
            catch (System.IO.IOException)
            {
            }
                // Make sure the exception doesn't bring down the app.
            catch (UnauthorizedAccessException)
            {
            }
                // For example, file on network is set to read-only.
        }

        private System.Collections.ObjectModel.ReadOnlyCollection<FileDescriptor> GetCurrentFileSet()
        {
            return this._list.GetCurrentList();
        }

        private void DeleteOne(FileDescriptor toDelete)
        {
            System.IO.File.Delete(toDelete.FileFullName);
            this._list.Remove(toDelete);
        }

        private bool ShouldDeleteFile(System.Collections.Generic.ICollection<FileDescriptor> list)
        {
            AdvancedGuard.CheckValuesNotNull(new {list});

            // The count limit is tested first and needs no size sum.
            if (this._fileCountLimit > 0 && list.Count > this._fileCountLimit)
            {
                return true;
            }
            if (this._fileSizeLimitInMb <= 0)
            {
                return false;
            }
            // Sizes are the values captured when each descriptor was built, not the files' current
            // lengths.
            var totalSize = list.Sum(descriptor => descriptor.Size);
            var maxMemoryInBytes = BytesCalculator.ConvertMegabytesToBytes(this._fileSizeLimitInMb);
            return maxMemoryInBytes < totalSize;
        }
    }
}
