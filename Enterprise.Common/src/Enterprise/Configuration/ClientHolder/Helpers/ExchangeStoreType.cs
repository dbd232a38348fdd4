/*
 * Kind of Exchange store; Private is the default value, zero.
 */
namespace Enterprise.Configuration.ClientHolder.Helpers
{
    public enum ExchangeStoreType
    {
        Private,
        Public
    }
}
