namespace MivaVex.Point.Voyager.Enums
{
	/// <summary>
	/// The network interaction types.
	/// </summary>
	public enum NetworkInteractionTypeEnum
	{
		/// <summary>
		/// Represents a video/audio call.
		/// </summary>
		Call,
		/// <summary>
		/// Represents a private chat message.
		/// </summary>
		PrivateChat
	}
}
