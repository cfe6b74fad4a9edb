namespace Daldalio.Adaxes.Web.ManageDirectory
{
	/// <summary>
	/// Specifies an action to be performed with specific user account during reconnection.
	/// </summary>
	public enum ReconnectionAction
	{
		/// <summary>
		/// Remote users may reconnect from any computer.
		/// </summary>
		AllowFromAnyComputer = 0,

		/// <summary>
		/// Remote users may reconnect from original computer only.
		/// </summary>
		AllowFromOriginalComputerOnly = 1
	}
}
