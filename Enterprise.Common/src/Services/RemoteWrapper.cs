/*
 * An empty class with no fields, methods or behaviour of its own.
 */
namespace Enterprise.Common.Services
{
    public class RemoteWrapper
    {
    }
}
