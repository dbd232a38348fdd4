/*
 * TryExecute takes an action and a timeout and reports the outcome as a Boolean.
 */
using System;

namespace Enterprise.Common.Threading
{
    public interface ITimeoutingExecuter
    {
        Boolean TryExecute(Action actionToExecute, TimeSpan actionExecutionTimeOut);
    }
}
