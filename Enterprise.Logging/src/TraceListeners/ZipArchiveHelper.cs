/*
 * Compresses one file into a single-entry zip archive using the internal ZipArchive class of the
 * WindowsBase assembly, reached only through reflection. Compress opens the archive on the output
 * path, adds an entry named after the input file, and copies the input into the entry's stream in
 * 4 KB chunks. The nested wrapper looks up each non-public member by name at run time. It throws
 * ApplicationException when a type or method is missing, and exceptions raised inside invoked
 * methods surface unwrapped.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows;
using Enterprise.Common;

namespace Enterprise.Logging.TraceListeners
{
    public static class ZipArchiveHelper
    {
        private const string CreateMethodName = "OpenOnFile";
        private const string ZipArchiveTypeName = "MS.Internal.IO.Zip.ZipArchive";
        private const string AddFileMethodName = "AddFile";
        /// <summary>
        /// Passed as the streaming flag of OpenOnFile.
        /// </summary>
        private const bool Streaming = false;
        private const FileAccess Access = FileAccess.ReadWrite;
        private const string GetStreamMethodName = "GetStream";
        private const BindingFlags NonPublicInstanceBindingFlags = BindingFlags.Instance | BindingFlags.NonPublic;
        private const int BufferSize = 4 * 1024;

        public static void Compress(string inputFileName, string outputFileName, DeflateOption deflateOption)
        {
            Guard.CheckNotEmpty(inputFileName, "inputFileName");
            Guard.CheckNotEmpty(outputFileName, "outputFileName");

            // The archive is opened with FileMode.Create, so an existing output file is replaced.
            using (var zipArchive = new ZipArchive(outputFileName, deflateOption))
            {
                using (var inputFileStream = new FileStream(inputFileName, FileMode.Open, FileAccess.Read))
                {
                    CopyStream(inputFileStream, zipArchive.AddFile(inputFileName));
                }
            }
        }

        private static void CopyStream(Stream source, Stream target)
        {
            var bytes = new byte[BufferSize];
            var count = 0;

            // Read returns 0 only at end of stream; a short read simply writes fewer bytes.
            while ((count = source.Read(bytes, 0, BufferSize)) > 0)
            {
                target.Write(bytes, 0, count);
            }
        }

        private sealed class ZipArchive : IDisposable
        {
            private readonly DeflateOption _deflateOption;
            private readonly IDisposable _zipArchive;

            public ZipArchive(string outputFileName, DeflateOption deflateOption)
            {
                this._deflateOption = deflateOption;

                this._zipArchive = CreateZipArchive(outputFileName);
            }

            public Stream AddFile(string inputFileName)
            {
                // Looks the method up on the run-time type of the created instance.
                var miAddFile = this._zipArchive.GetType().GetMethod(AddFileMethodName, NonPublicInstanceBindingFlags);
                Guard.CheckTrue<Exception>(miAddFile != null, () => CreateNotFoundMethodException(AddFileMethodName));

                // The entry name is the bare file name, so the archive holds no directory path.
                // Method 8 is the zip format's code for deflate.
                var zipFileInfo = Invoke(this._zipArchive, miAddFile, new object[]
                    {
                        Path.GetFileName(inputFileName), CompressionMethod.Deflated, this._deflateOption, 
                    });

                var miGetStream = zipFileInfo.GetType().GetMethod(GetStreamMethodName, NonPublicInstanceBindingFlags);
                Guard.CheckTrue<Exception>(miGetStream != null, () => CreateNotFoundMethodException(GetStreamMethodName));

                // GetStream on the returned entry object gives the writable stream for the entry's
                // data.
                return (Stream)Invoke(zipFileInfo, miGetStream, new object[] { FileMode.Open, FileAccess.ReadWrite });
            }

            public void Dispose()
            {
                this._zipArchive.Dispose();
            }

            /// <summary>
            /// Reflection wraps exceptions thrown by the target in TargetInvocationException.
            /// Rethrowing the inner exception lets callers catch the real one, for example an
            /// IOException.
            /// </summary>
            private static object Invoke(object obj, MethodInfo methodInfo, object[] parameters)
            {
                try
                {
                    return methodInfo.Invoke(obj, parameters);
                }
                catch (TargetInvocationException exception)
                {
                    if (exception.InnerException != null)
                    {
                        throw exception.InnerException;
                    }
                    throw;
                }
            }

            private static Exception CreateNotFoundMethodException(string methodName)
            {
                return new ApplicationException(string.Format("Method '{0}' not found", methodName));
            }

            private static Type GetTypeFromWindowsBase()
            {
                // System.Windows.Point is defined in WindowsBase, so its assembly is where the
                // internal ZipArchive type is looked up.
                return typeof(Point);
            }
            private static Type GetZipArchiveType()
            {
                var type = GetTypeFromWindowsBase().Assembly.GetType(ZipArchiveTypeName);
                Guard.CheckTrue<ApplicationException>(type != null, () => new ApplicationException(
                    string.Format("Type '{0}' not found", ZipArchiveTypeName)));

                return type;
            }

            private enum CompressionMethod : ushort
            {
                Deflated = 8
            }

            private static IDisposable CreateZipArchive(string zipFileName)
            {
                var miCreate = GetZipArchiveType().GetMethod(CreateMethodName, BindingFlags.Static | BindingFlags.NonPublic);
                Guard.CheckTrue<Exception>(miCreate != null, () => CreateNotFoundMethodException(CreateMethodName));

                // Arguments follow the static OpenOnFile signature: path, mode, access, share and
                // streaming flag.
                object zipArchive = Invoke(null, miCreate, new object[] { zipFileName, FileMode.Create, Access, FileShare.None, Streaming });

                Guard.CheckTrue<ApplicationException>(zipArchive != null, () => new ApplicationException(
                    string.Format("Instance of '{0}' is not created", ZipArchiveTypeName)));

                return (IDisposable)zipArchive;
            }
        }
    }
}
