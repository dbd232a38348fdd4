/*
 * GetWrapper also takes a callback object, as duplex WCF contracts need one.
 */
namespace Enterprise.Common.Services.Wcf
{
    public interface IDuplexWcfServiceWrapperFactory
    {
        IWcfServiceWrapper<T> GetWrapper<T>(object callback) where T : class;
    }
}
