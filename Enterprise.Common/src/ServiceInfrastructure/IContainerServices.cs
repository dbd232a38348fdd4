/*
 * Non-COM-visible lookup of objects by type, with an overload that also takes a name.
 */
using System.Runtime.InteropServices;

namespace Enterprise.Common.ServiceInfrastructure
{
	[ComVisible(false)]
	public interface IContainerServices
	{
		T GetObject<T>();
		T GetObject<T>(string name);
	}
}
