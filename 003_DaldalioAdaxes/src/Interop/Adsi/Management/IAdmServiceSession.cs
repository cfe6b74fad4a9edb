/*
 * Declares two COM-visible dual, read-only interfaces that describe a service session and a logon.
 */
namespace Daldalio.Adaxes.Interop.Adsi.Management
{
	using System.Runtime.InteropServices;

	using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;

	[ComVisible(true),
	 InterfaceType(ComInterfaceType.InterfaceIsDual),
	 Guid("462A871C-5886-4dee-8F79-6CC20A9DDE8A")]
	public interface IAdmServiceSession
	{
		int Id { get; }
		string DnsHostName { get; }
		string UserName { get; }
		int ProcessId { get; }
		int DomainId { get; }
		int OpenObjects { get; }
		int Duration { get; }
		/// <summary>
		/// Both collections are untyped ADSI collections, so this interface does not fix their item
		/// types.
		/// </summary>
		IADsCollection LogonSessions { get; }
		IADsCollection Statistics { get; }
	}

	[ComVisible(true),
	InterfaceType(ComInterfaceType.InterfaceIsDual),
	Guid("C8567494-23E6-4594-9D2F-ABE77788E2C8")]
	public interface IAdmServiceSessionLogon
	{
		string UserName { get; }
		/// <summary>
		/// The SID getter is marshalled as a VARIANT, so callers receive an untyped object.
		/// </summary>
		object UserSid { [return: MarshalAs(UnmanagedType.Struct)] get; }
	}
}
