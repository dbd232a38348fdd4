using System;

namespace Enterprise.Common
{
    /// <summary>
    /// Tells the current time; tests give their own to control it.
    /// </summary>
    public interface ICurrentTimeProvider
    {
        DateTime GetCurrentLocalTime();

        DateTime GetCurrentUtcTime();
    }
}
