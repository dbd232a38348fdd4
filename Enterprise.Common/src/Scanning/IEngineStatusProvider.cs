/*
 * Exposes one read-only flag, IsInNormalMode, with no way to change it here.
 */
namespace Enterprise.Common.Scanning
{
    public interface IEngineStatusProvider
    {
        bool IsInNormalMode { get; }
    }
}
