/*
 * Two completion modes for an async operation: synchronous or asynchronous.
 */
namespace Enterprise.Common.Threading
{
    public enum AsyncOperationCompletionMode
    {
        Synchronous,
        Asynchronous,
    }
}
