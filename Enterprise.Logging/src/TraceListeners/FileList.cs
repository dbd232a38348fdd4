/*
 * Thread-shared list of the valid file descriptors in one directory. It is seeded from a directory
 * scan and afterwards kept current by the archiver and the cleanuper through Add and Remove. Add
 * raises ItemAdded synchronously after the item is stored, so handlers already see the new item in
 * GetCurrentList.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Enterprise.Common;
using Enterprise.Common.Collections;
using Enterprise.Common.Threading;
using Enterprise.Common.Threading.SynchronizedCollections;

namespace Enterprise.Logging.TraceListeners
{
    [Concurrent]
    internal sealed class FileList : IFileList
    {
        private readonly SynchronizedCollection<FileDescriptor> _collection = new SynchronizedCollection<FileDescriptor>();

        public FileList(string matchPattern, string path)
        {
            AdvancedGuard.CheckValuesNotNull(new {matchPattern, path});

            // Directory.GetFiles takes the directory first and the pattern second. A file whose
            // descriptor cannot be built falls back to the shared invalid descriptor. The filter
            // then drops it, together with any file that vanished between listing and inspection.
            this._collection.AddRange(
                System.IO.Directory.GetFiles(path, matchPattern).Select(filename =>
                    {
                        return ExceptionHandling.CriticalExceptionSafeHandle(() => new FileDescriptor(filename),
                                                                             _ => FileDescriptor.InvalidFileDescriptor);
                    })
                    .Where(fileDescriptor => fileDescriptor.IsValid)
                );
        }

        public ReadOnlyCollection<FileDescriptor> GetCurrentList()
        {
            return this._collection.ToReadOnlyCollection();
        }

        public void Remove(FileDescriptor fileDescriptor)
        {
            this._collection.Remove(fileDescriptor);
        }

        /// <summary>
        /// Starts with a do-nothing handler, so raising the event needs no null check.
        /// </summary>
        public event Action<FileDescriptor> ItemAdded = Actions.DoNothing;

        public void Add(FileDescriptor fileDescriptor)
        {
            this._collection.Add(fileDescriptor);
            this.ItemAdded(fileDescriptor);
        }
    }
}
