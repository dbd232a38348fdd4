/*
 * Stores each object as a file in one directory, named by its GUID in 32-digit form, and hands out
 * objects that wrap an open FileStream. Creating an object picks a fresh GUID and refuses an
 * existing file, while opening one requires its file to exist. Every write is flushed at once.
 * Duplicate copies the whole content into a new object of the same store, and disposing an object
 * closes its file but leaves the file in the store.
 */
using System;
using System.IO;
using Enterprise.Common;

namespace Enterprise.ObjectStore
{
    /// <summary>
    /// An object store in a folder: each object is a file named after its id.
    /// </summary>
    public sealed class FileObjectStore : IObjectStore
    {
        private readonly string _directory;

        public FileObjectStore(string directory)
        {
            Guard.CheckNotEmpty(directory, "directory");

            // CreateDirectory succeeds when the folder already exists; keeping the full path makes
            // object paths independent of later changes to the current directory.
            _directory = Directory.CreateDirectory(directory).FullName;
        }

        public IStoreObject CreateObject()
        {
            // CreateNew throws IOException if a file with that name already exists.
            return Open(Guid.NewGuid(), FileMode.CreateNew);
        }

        public IStoreObject OpenObject(Guid id)
        {
            if (!File.Exists(GetPath(id)))
            {
                // The message shows the id in braces ("B"), while file names use plain digits
                // ("N").
                throw new FileNotFoundException("The object store has no object " + id.ToString("B"), GetPath(id));
            }
            return Open(id, FileMode.Open);
        }

        private IStoreObject Open(Guid id, FileMode mode)
        {
            // The sharing flags let other handles to the same file read, write and delete it while
            // this one is open.
            return new FileStoreObject(this, id,
                new FileStream(GetPath(id), mode, FileAccess.ReadWrite, FileShare.ReadWrite | FileShare.Delete));
        }

        private string GetPath(Guid id)
        {
            return Path.Combine(_directory, id.ToString("N"));
        }

        private sealed class FileStoreObject : IStoreObject
        {
            private readonly FileObjectStore _store;
            private readonly FileStream _stream;

            public FileStoreObject(FileObjectStore store, Guid id, FileStream stream)
            {
                _store = store;
                _stream = stream;
                Id = id;
            }

            public Guid Id { get; private set; }

            public long Size
            {
                get { return _stream.Length; }
            }

            public int Read(byte[] buffer, int offset, int count)
            {
                return _stream.Read(buffer, offset, count);
            }

            public void Write(byte[] buffer, int offset, int count)
            {
                _stream.Write(buffer, offset, count);
                // Flushing after every write puts the bytes on disk before Write returns.
                _stream.Flush();
            }

            public long Seek(long offset, SeekOrigin origin)
            {
                return _stream.Seek(offset, origin);
            }

            public void SetSize(long size)
            {
                _stream.SetLength(size);
            }

            public IStoreObject Duplicate()
            {
                var copy = _store.CreateObject();
                var position = _stream.Position;
                // Example: a 200000-byte object is copied in reads of 81920, 81920 and 38160
                // bytes, and a read of 0 ends the loop. The source's position is then restored,
                // and the copy is rewound for reading; the caller owns and disposes the copy.
                _stream.Position = 0;
                var buffer = new byte[81920];
                int read;
                while ((read = _stream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    copy.Write(buffer, 0, read);
                }
                _stream.Position = position;
                copy.Seek(0, SeekOrigin.Begin);
                return copy;
            }

            public void Dispose()
            {
                _stream.Dispose();
            }
        }
    }
}
