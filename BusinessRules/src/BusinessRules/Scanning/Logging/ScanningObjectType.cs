namespace BusinessRules.Scanning.Logging
{
	/// <summary>
	/// The scanning object type.
	/// </summary>
	public enum ScanningObjectType
	{
		/// <summary>
		/// Email body.
		/// </summary>
		Body,

		/// <summary>
		/// Email attachment.
		/// </summary>
		Attachment,

		/// <summary>
		/// Whole message.
		/// </summary>
		Email
	}
}
