namespace Daldalio.Adaxes.Interop.Adsi.Management
{
	using System.Runtime.InteropServices;

	/// <summary>
	/// Reads and writes the aliases of directory attributes.
	/// </summary>
	[ComVisible(true),
	 InterfaceType(ComInterfaceType.InterfaceIsDual),
	 Guid("FD902F16-9E25-4BB3-96C1-5E066ACA9DB4")]
	public interface IAdmAttributeAliasesOps
	{
		IAdmAttributeAlias[] GetAliases(ADM_GETATTRALIASMODE_ENUM modeArg);

		/// <summary>
		/// Stores the user-defined aliases.
		/// </summary>
		void SetAliases(IAdmAttributeAlias[] userDefinedAliasesArg);

		/// <summary>
		/// Pings this object to make sure the RPC proxy is connected
		/// </summary>
		/// <remarks>Not to use directly</remarks>
		void PingIAdmAttributeAliasesOps();
	}
}
