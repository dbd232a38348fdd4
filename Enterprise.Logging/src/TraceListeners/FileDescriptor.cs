/*
 * Immutable snapshot of a file's full path, length and creation time, taken once when the
 * descriptor is built. A file that does not exist at that moment gives an invalid descriptor whose
 * data getters fail through Guard.CheckTrue; only IsValid may be read on it. The class overrides
 * no equality, so collections find descriptors by reference.
 */
using System;
using System.IO;
using Enterprise.Common;

namespace Enterprise.Logging.TraceListeners
{
    internal sealed class FileDescriptor
    {
        /// <summary>
        /// Shared instance built by the private constructor, with _isValid left false and every
        /// other field at its default.
        /// </summary>
        private static readonly FileDescriptor _invalidFileDescriptor = new FileDescriptor();
        private readonly string _fullName;
        private readonly long _size;
        private readonly DateTime _creationTime;
        private readonly bool _isValid;
        private readonly FileInfo _fileInfo;

        public FileDescriptor(string filename)
        {
            this._fileInfo = new FileInfo(filename);
            this._isValid = this._fileInfo.Exists;
            if (this._isValid)
            {
                this._fullName = this._fileInfo.FullName;
                this._size = this._fileInfo.Length;
                this._creationTime = this._fileInfo.CreationTime;
            }
        }

        private FileDescriptor()
        {
        }

        public string FileFullName
        {
            get
            {
                this.Validate();
                return this._fullName;
            }
        }

        public long Size
        {
            get
            {
                this.Validate();
                return this._size;
            }
        }

        public DateTime CreationTime
        {
            get
            {
                this.Validate();
                return this._creationTime;
            }
        }

        public bool IsValid
        {
            get { return this._isValid; }
        }

        public static FileDescriptor InvalidFileDescriptor
        {
            get { return _invalidFileDescriptor; }
        }

        private void Validate()
        {
            Guard.CheckTrue(this._isValid, "FileDescriptor is invalid");
        }
    }
}
