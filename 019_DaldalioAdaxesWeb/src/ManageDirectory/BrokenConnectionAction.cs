namespace Daldalio.Adaxes.Web.ManageDirectory
{
	/// <summary>
	/// Specifies an action to be performed with a broken remote connection.
	/// </summary>
	public enum BrokenConnectionAction
	{
		/// <summary>
		/// Remote sessions are disconnected when the connection is broken.
		/// </summary>
		Disconnect = 0,

		/// <summary>
		/// Remote sessions are ended when the connection is broken.
		/// </summary>
		Terminate = 1
	}
}
