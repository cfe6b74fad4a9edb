namespace Daldalio.Adaxes.Interop.Adsi.Management
{
	using System;
	using System.Runtime.InteropServices;

	/// <summary>
	/// Queries used when checking for product updates.
	/// </summary>
	[ComVisible(true)]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	[Guid("AA3DEFAB-8AA0-4AA0-885F-F41D9BFA7F34")]
	public interface IAdmCheckForUpdatesQueries
	{
		/// <summary>
		/// Checks whether the current license allows the version released on the given date.
		/// </summary>
		bool CanUseNewVersionWithCurrentLicense(DateTime releaseDateArg, string versionArg);
	}
}
