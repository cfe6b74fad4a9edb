namespace Daldalio.Adaxes.Web.ManageDirectory
{
	/// <summary>
	/// Specifies level of manual control over a remote connection.
	/// </summary>
	public enum RemoteControlLevel
	{
		/// <summary>
		/// Only view other sessions.
		/// </summary>
		ViewOnly = 0,

		/// <summary>
		/// Change and view other sessions.
		/// </summary>
		FullControl = 1
	}
}
