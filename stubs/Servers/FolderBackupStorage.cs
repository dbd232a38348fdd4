// Stand-in for the product's backup storage: each saved object becomes two files in a folder,
// "<n>.eml" with the stored content and "<n>.txt" with one "name=value" line a property.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Enterprise.Common;
using Enterprise.ObjectStore;
using QuarantineBackup.Adapters.LegacyInterop;

namespace Stubs.Servers
{
    public sealed class FolderBackupStorage : IBackupObjectInserter
    {
        private readonly string _folder;

        public FolderBackupStorage(string folder)
        {
            Guard.CheckNotEmpty(folder, "folder");

            _folder = Directory.CreateDirectory(folder).FullName;
        }

        public ISaveableObject CreateSaveableObject()
        {
            return new SaveableObject(_folder);
        }

        private sealed class SaveableObject : ISaveableObject
        {
            private readonly string _folder;
            private readonly Dictionary<string, object> _properties = new Dictionary<string, object>();
            private IStoreObject _content;

            public SaveableObject(string folder)
            {
                _folder = folder;
            }

            public object this[string propertyName]
            {
                set { _properties[propertyName] = value; }
            }

            public IStoreObject ObjectInStore
            {
                set { _content = value; }
            }

            public void Save()
            {
                Guard.CheckNotNull(_content, () => new InvalidOperationException("The object has no content"));
                var path = Path.Combine(_folder, Guid.NewGuid().ToString("N"));
                using (var file = File.Create(path + ".eml"))
                {
                    _content.Seek(0, SeekOrigin.Begin);
                    var buffer = new byte[81920];
                    int read;
                    while ((read = _content.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        file.Write(buffer, 0, read);
                    }
                }
                File.WriteAllLines(path + ".txt", _properties.Select(property => property.Key + "=" + property.Value));
            }
        }
    }
}
