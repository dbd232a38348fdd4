/*
 * Returns an IWcfServiceWrapper<T> for any reference type T.
 */
namespace Enterprise.Common.Services
{
    public interface IWcfServiceWrapperFactory
    {
        IWcfServiceWrapper<T> GetWrapper<T>() where T : class;
    }
}
