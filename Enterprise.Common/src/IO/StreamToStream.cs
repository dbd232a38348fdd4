using System.IO;
using Enterprise.Common.Interop;

namespace Enterprise.Common.IO
{
    public static class StreamToStream
    {
        private const int BufferSize = 81920;

        /// <summary>
        /// Copies the source from its current position to its end into the destination at the
        /// destination's current position.
        /// </summary>
        public static void CarryAll(Stream source, IStream destination)
        {
            AdvancedGuard.CheckValuesNotNull(new { source, destination });

            var buffer = new byte[BufferSize];
            int read;
            while ((read = source.Read(buffer, 0, buffer.Length)) > 0)
            {
                destination.Write(buffer, 0, read);
            }
        }
    }
}
