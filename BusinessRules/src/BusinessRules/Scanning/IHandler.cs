namespace BusinessRules.Scanning
{
	/// <summary>
	/// Represents a task handler.
	/// </summary>
	public interface IHandler<in T>
	{
		/// <summary>
		/// Determines whether the specified task can be handled by this handler.
		/// </summary>
		bool CanHandle(T task);

		/// <summary>
		/// Handles  the specified task.
		/// </summary>
		void Handle(T task);
	}
}
