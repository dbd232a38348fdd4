// Stand-in for the parts of .NET Framework's WindowsBase that are reached by reflection to write a
// zip: System.Windows.Point (only to find this assembly) and the internal
// MS.Internal.IO.Zip.ZipArchive with OpenOnFile, AddFile and the entry's GetStream, written over
// System.IO.Compression. Mono's WindowsBase lacks the internal archive. AddFile takes the compression
// method and deflate option as their underlying numbers: Mono's reflection passes a caller's enum
// to a parameter of its underlying type, but not to a parameter of another enum type.
using System;
using System.IO;
using System.IO.Compression;

namespace System.Windows
{
    public struct Point
    {
    }
}

namespace MS.Internal.IO.Zip
{
    internal enum CompressionMethodEnum : ushort
    {
        Stored = 0,
        Deflated = 8
    }

    internal enum DeflateOptionEnum : byte
    {
        Normal = 0,
        Fast = 4,
        SuperFast = 6,
        None = 0xFF
    }

    internal sealed class ZipArchive : IDisposable
    {
        private readonly System.IO.Compression.ZipArchive _archive;

        private ZipArchive(Stream stream, ZipArchiveMode mode)
        {
            _archive = new System.IO.Compression.ZipArchive(stream, mode);
        }

        internal static ZipArchive OpenOnFile(string path, FileMode mode, FileAccess access, FileShare share, bool streaming)
        {
            var stream = new FileStream(path, mode, access, share);
            return new ZipArchive(stream, stream.Length == 0 ? ZipArchiveMode.Create : ZipArchiveMode.Update);
        }

        internal ZipFileInfo AddFile(string zipFileName, ushort compressionMethodCode, byte deflateOptionCode)
        {
            var compressionMethod = (CompressionMethodEnum)compressionMethodCode;
            var deflateOption = (DeflateOptionEnum)deflateOptionCode;
            var level = compressionMethod == CompressionMethodEnum.Stored || deflateOption == DeflateOptionEnum.None
                ? CompressionLevel.NoCompression
                : deflateOption == DeflateOptionEnum.Fast || deflateOption == DeflateOptionEnum.SuperFast ? CompressionLevel.Fastest : CompressionLevel.Optimal;
            return new ZipFileInfo(_archive.CreateEntry(zipFileName, level));
        }

        public void Dispose()
        {
            _archive.Dispose();
        }
    }

    internal sealed class ZipFileInfo
    {
        private readonly ZipArchiveEntry _entry;

        internal ZipFileInfo(ZipArchiveEntry entry)
        {
            _entry = entry;
        }

        internal Stream GetStream(FileMode mode, FileAccess access)
        {
            return _entry.Open();
        }
    }
}
