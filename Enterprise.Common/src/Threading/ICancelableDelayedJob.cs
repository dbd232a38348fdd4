/*
 * A delayed job that the holder can cancel by calling Cancel.
 */
namespace Enterprise.Common.Threading
{
    public interface ICancelableDelayedJob
    {
        void Cancel();
    }
}
