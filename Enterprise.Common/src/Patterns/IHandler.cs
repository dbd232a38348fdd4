/*
 * Pairs a CanHandle test on an item with Handle, which produces a result.
 */
namespace Enterprise.Common.Patterns
{
    public interface IHandler<in TItem, out TResult>
    {
        bool CanHandle(TItem item);

        TResult Handle(TItem item);
    }
}
