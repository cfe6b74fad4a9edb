using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.PersistentObjects
{
	/// <summary>
	/// Exchange operations of a managed domain.
	/// </summary>
	[ComVisible(true)]
	[Guid("8DED83BE-8237-47DA-AD6C-5F7E9C0F6C91")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface IAdmManagedDomainExchangeOps
	{
		/// <summary>
		/// Gets the Adaxes path of the named default location for Exchange objects, or null when
		/// it is not set.
		/// </summary>
		string GetDefaultLocation(string nameArg);

		/// <summary>
		/// Sets the named default location for Exchange objects to an Adaxes path.
		/// </summary>
		void SetDefaultLocation(string nameArg, string valueArg);

		IAdmObjects FindAvailableExchangeServers();

		IAdmObjects FindAvailableAdministrativeGroups();

		/// <summary>
		/// Throws when the X.400 address is not valid.
		/// </summary>
		void ValidateX400Address(string x400Address);
	}
}
