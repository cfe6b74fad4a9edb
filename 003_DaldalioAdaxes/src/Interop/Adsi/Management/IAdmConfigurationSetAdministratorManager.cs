namespace Daldalio.Adaxes.Interop.Adsi.Management
{
	using System.Runtime.InteropServices;

	/// <summary>
	/// Manages the administrators of the configuration set. Trustees are passed as binary SIDs
	/// (byte arrays).
	/// </summary>
	[ComVisible(true),
	 InterfaceType(ComInterfaceType.InterfaceIsDual),
	 Guid("11E6DE1D-6496-4765-8B4E-1FDADC8BB195")]
	public interface IAdmConfigurationSetAdministratorManager
	{
		/// <summary>
		/// Gets the binary SIDs of the administrators (an array of byte arrays).
		/// </summary>
		object Administrators { get; }

		void AddAdministrator(object trusteeSid);

		void RemoveAdministrator(object trusteeSid);

		bool IsAdministrator(object trusteeSid);

		/// <summary>
		/// Checks whether the caller is an administrator of the configuration set.
		/// </summary>
		bool AmIAdministrator();
	}
}
