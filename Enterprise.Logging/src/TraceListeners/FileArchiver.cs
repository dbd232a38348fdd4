/*
 * Compresses watched log files into .zip archives in the background and keeps the shared file list
 * in step. Files arrive either through the list's ItemAdded event or through Update, which rescans
 * the whole list. Each non-zip file becomes a job on the injected executer. The job zips the file
 * next to itself, gives the archive a creation time just after the source's, deletes the source
 * and swaps the descriptors in the list. Adding the zip raises ItemAdded again, so the extension
 * filter is what stops an archive from being archived once more.
 */
using System;
using System.IO;
using System.Linq;
using Enterprise.Common;
using Enterprise.Common.Threading;
using Enterprise.Common.Utilities;

namespace Enterprise.Logging.TraceListeners
{
    [Concurrent]
    internal sealed class FileArchiver
    {
        /// <summary>
        /// 1024*1024*1024 still fits in an int, and multiplying by 4L makes the result a long:
        /// 4,294,967,296 bytes. Files at or above this size are rejected before compression starts.
        /// </summary>
        private const long MaxFileSize = 1024 * 1024 * 1024 * 4L;
        private readonly IFileList _watchList;
        private readonly IJobExecuter _executer;

        public FileArchiver(IFileList watchList, IJobExecuter executer)
        {
            Guard.CheckNotNull(watchList, "watchList");
            Guard.CheckNotNull(executer, "executer");
            this._executer = executer;
            this._watchList = watchList;
            this._watchList.ItemAdded += descriptor => this.TryArchive(new[] { descriptor });
        }

        public void Update()
        {
            this.TryArchive(this._watchList.GetCurrentList());
        }

        private void TryArchive(System.Collections.Generic.IEnumerable<FileDescriptor> fileDescriptors)
        {
            // ToArray snapshots the sequence before any jobs are queued, so later list changes do
            // not affect this loop. The extension comparison ignores case, so '.ZIP' files are
            // skipped too.
            foreach (var fileDescriptor in fileDescriptors
                .ToArray()
                .Where(descriptor => string.Compare(Path.GetExtension(descriptor.FileFullName), ".zip", System.StringComparison.OrdinalIgnoreCase) != 0))
            {
                this._executer.Add(() => ArchiveCallback(fileDescriptor));
            }
        }

        private void ArchiveCallback(FileDescriptor fileDescriptor)
        {
            if (fileDescriptor.Size >= MaxFileSize)
            {
                throw new InvalidDataException("Can not compress more than 4GB of data");
            }

            var outputFilename = fileDescriptor.FileFullName + ".zip";
            Archive(fileDescriptor.FileFullName, outputFilename);

            try
            {
                // The time must be set before the zip descriptor is built, because FileDescriptor
                // reads CreationTime once in its constructor. FileCleanuper deletes oldest-first
                // by that value, so the archive keeps the source's place in the deletion order.
                File.SetCreationTime(outputFilename, fileDescriptor.CreationTime.AddSeconds(1));
                File.Delete(fileDescriptor.FileFullName);
            }
            catch  (Exception)
            {
                // If touching or deleting the source fails, the archive is still registered so
                // that the limits count it, while the source descriptor also stays listed. The
                // exception then propagates to the executer.
                this._watchList.Add(new FileDescriptor(outputFilename));
                throw;
            }

            var zipFileDescriptor = new FileDescriptor(outputFilename);
            this._watchList.Remove(fileDescriptor);
            this._watchList.Add(zipFileDescriptor);
        }

        /// <summary>
        /// Compresses into a temporary file and copies it to the final name only after compression
        /// completes. The delete first clears any earlier archive, because File.Copy without
        /// overwrite fails on an existing target.
        /// </summary>
        private static void Archive(string fileName, string outputFilename)
        {
            using (var tempFileHolder = new TempFileHolder())
            {
                ZipArchiveHelper.Compress(fileName, tempFileHolder.Filename, DeflateOption.Normal);
                File.Delete(outputFilename);
                File.Copy(tempFileHolder.Filename, outputFilename);
            }
        }
    }
}
