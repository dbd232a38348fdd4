/*
 * Turns a given path string into a resolved path string.
 */
namespace Enterprise.Common.Utilities
{
	public interface IPathResolver
	{
		string Resolve(string path);
	}
}
