/*
 * Carries the outcome of a file roll: the writer for the newly opened file, that file's full name,
 * and the name of the file it replaced.
 */
using System;
using System.IO;
using Enterprise.Common;

namespace Enterprise.Logging.TraceListeners
{
    public class AfterRollEventArgs : EventArgs
    {
        public string PreviousFileFullName { get; private set; }
        public string NewFileFullName { get; private set; }
        public TextWriter TextWriter { get; private set; }

        public AfterRollEventArgs(TextWriter newWriter, string newFileFullName, string previousFileFullName)
        {
            // Only the new writer and name are checked; the previous name may be null, as on the
            // first open when no earlier file exists.
            newWriter.CheckNotNull("newWriter");
            newFileFullName.CheckNotNull("newFileFullName");

            TextWriter = newWriter;
            NewFileFullName = newFileFullName;
            PreviousFileFullName = previousFileFullName;
        }
    }
}
