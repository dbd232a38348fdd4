/*
 * Resolves "file" locations against the application's base directory and exposes the file found
 * there through Spring's IResource. Register maps the protocol to this type, so Spring builds one
 * from each location string.
 */
using System;
using System.IO;
using Spring.Core.IO;

namespace Enterprise.Common.Spring
{
    /// <summary>
    /// The resource of the "file" protocol: a relative path is taken from the application's base
    /// directory rather than the current one.
    /// </summary>
    public sealed class DirectorySpecificFileSystemResource : IResource
    {
        public const string Protocol = "file";

        private readonly string _path;

        public DirectorySpecificFileSystemResource(string location)
        {
            Guard.CheckNotEmpty(location, "location");
            var prefix = Protocol + "://";
            var path = location.StartsWith(prefix, StringComparison.OrdinalIgnoreCase) ? location.Substring(prefix.Length) : location;
            // Path.Combine returns the second path unchanged when it is rooted, so an absolute
            // location is not moved under the base directory.
            _path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, path);
        }

        public static void Register()
        {
            ResourceHandlerRegistry.RegisterResourceHandler(Protocol, typeof(DirectorySpecificFileSystemResource));
        }

        public bool Exists
        {
            get { return File.Exists(_path); }
        }

        public Stream InputStream
        {
            get { return File.OpenRead(_path); }
        }

        public string Description
        {
            get { return _path; }
        }
    }
}
