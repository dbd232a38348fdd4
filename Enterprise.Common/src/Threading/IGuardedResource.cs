/*
 * Aquire returns an IResourceSession<T> that exposes the resource.
 */
namespace Enterprise.Common.Threading
{
    public interface IGuardedResource<T>
    {
        IResourceSession<T> Aquire();
    }
}
