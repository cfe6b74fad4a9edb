namespace Daldalio.Adaxes.Web.ManageDirectory
{
	/// <summary>
	/// Specifies callback options for remote access dial-in.
	/// </summary>
	public enum CallbackOption
	{
		/// <summary>
		/// Callback is disabled.
		/// </summary>
		NoCallback = 0,

		/// <summary>
		/// Callback is defined by caller.
		/// </summary>
		SetByCaller = 1,

		/// <summary>
		/// Callback is always initiated to the specified phone number.
		/// </summary>
		Always = 2
	}
}
