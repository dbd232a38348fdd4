/*
 * Raises parameterless ServiceStarted and ServiceStopped events to any subscribers.
 */
using System;

namespace Enterprise.Common.WindowsService
{
    public interface IServiceEventSource
    {
        event Action ServiceStarted;

        event Action ServiceStopped;
    }
}
