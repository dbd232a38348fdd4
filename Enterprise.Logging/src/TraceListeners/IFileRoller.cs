using System;
using System.IO;

namespace Enterprise.Logging.TraceListeners
{
    /// <summary>
    /// Keeps the current log file open and opens the next one when it is time to roll.
    /// </summary>
    public interface IFileRoller
    {
        event Action<AfterRollEventArgs> AfterRoll;

        StreamWriter Writer { get; }

        void Update();

        StreamWriter RollIfNecessary();
    }
}
