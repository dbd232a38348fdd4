using System.IO;

namespace Enterprise.Common.Interop
{
    /// <summary>
    /// A stream of bytes that can be written, positioned and resized in place.
    /// </summary>
    public interface IStream
    {
        void Write(byte[] buffer, int offset, int count);

        long Seek(long offset, SeekOrigin origin);

        void SetSize(long size);
    }
}
