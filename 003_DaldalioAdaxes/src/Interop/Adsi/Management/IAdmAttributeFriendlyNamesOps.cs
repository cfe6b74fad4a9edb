namespace Daldalio.Adaxes.Interop.Adsi.Management
{
	using System.Runtime.InteropServices;

	/// <summary>
	/// Reads and writes the friendly names of directory attributes, per language.
	/// </summary>
	[ComVisible(true),
	 InterfaceType(ComInterfaceType.InterfaceIsDual),
	 Guid("D38FA264-B413-4E2C-9525-9FE7E16361A2")]
	public interface IAdmAttributeFriendlyNamesOps
	{
		/// <summary>
		/// Gets the languages that friendly names are stored for.
		/// </summary>
		string[] GetLanguages();

		IAdmAttributeFriendlyNames[] GetAttributeFriendlyNames(string languageArg, ADM_GETATTRFRIENDLYNAMESMODE_ENUM modeArg);

		/// <summary>
		/// Stores the user-defined friendly names of the language.
		/// </summary>
		void SetAttributeFriendlyNames(string languageArg, IAdmAttributeFriendlyNames[] userDefAttributeFriendlyNamesArg);

		/// <summary>
		/// Pings this object to make sure the RPC proxy is connected
		/// </summary>
		/// <remarks>Not to use directly</remarks>
		void PingIAdmAttributeFriendlyNamesOps();
	}
}
