namespace Enterprise.Common.Services
{
	/// <summary>
	/// Interface for elements in a service that can get in an unresponsive state.
	/// These elements can still have useful resources like threads waiting for actions
	/// that they need to stop in order to not let the service hang.
	/// </summary>
	public interface IStoppable
	{
		/// <summary>
		/// Releases waiting threads so the hosting service can shut down instead of hanging.
		/// </summary>
		void Stop();
	}
}
