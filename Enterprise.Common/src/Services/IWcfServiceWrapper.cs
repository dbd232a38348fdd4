/*
 * Returns a service of type T through this wrapper interface.
 */
namespace Enterprise.Common.Services
{
    public interface IWcfServiceWrapper<T>
    {
        T GetService();
    }
}
