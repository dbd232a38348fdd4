using System;
using System.IO;

namespace Enterprise.Common
{
    /// <summary>
    /// Creates an empty temporary file and deletes it on Dispose.
    /// </summary>
    public sealed class TempFileHolder : IDisposable
    {
        public TempFileHolder()
        {
            Filename = Path.GetTempFileName();
        }

        public string Filename { get; private set; }

        public void Dispose()
        {
            File.Delete(Filename);
        }
    }
}
