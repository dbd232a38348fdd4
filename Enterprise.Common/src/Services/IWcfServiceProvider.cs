/*
 * Returns a service of a reference type T chosen by the caller.
 */
namespace Enterprise.Common.Services
{
    public interface IWcfServiceProvider
    {
        T GetService<T>() where T : class;
    }
}
