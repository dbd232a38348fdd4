/*
 * WCF service contract exposing a single Terminate operation.
 */
using System.ServiceModel;

namespace Enterprise.Common.ServiceInfrastructure
{
	[ServiceContract]
	public interface IProcessTerminator
	{
		[OperationContract]
		void Terminate();
	}
}
