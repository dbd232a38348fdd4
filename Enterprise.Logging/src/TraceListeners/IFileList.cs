using System;
using System.Collections.ObjectModel;

namespace Enterprise.Logging.TraceListeners
{
    /// <summary>
    /// The closed log files of one directory.
    /// </summary>
    internal interface IFileList
    {
        event Action<FileDescriptor> ItemAdded;

        ReadOnlyCollection<FileDescriptor> GetCurrentList();

        void Add(FileDescriptor fileDescriptor);

        void Remove(FileDescriptor fileDescriptor);
    }
}
