namespace Daldalio.Adaxes.Interop.Adsi.PersistentObjects
{
	/// <summary>
	/// Interface of Adm user own properties object.
	/// </summary>
	public interface IAdmUserOwnProperties2 : IAdmUserOwnProperties
	{
		/// <summary>
		/// Gets the all available properties name.
		/// </summary>
		/// <returns>All available properties name.</returns>
		string[ ] GetAllPropertyNames();

		/// <summary>
		/// Pings the COM object.
		/// </summary>
		/// <remarks>
		/// This method does nothing.
		/// </remarks>
		void PingIAdmUserOwnProperties2();
	}
}
