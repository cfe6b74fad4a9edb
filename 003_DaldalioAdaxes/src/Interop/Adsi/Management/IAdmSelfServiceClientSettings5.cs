namespace Daldalio.Adaxes.Interop.Adsi.Management
{
	using System.Runtime.InteropServices;

	/// <summary>
	/// Adds the FileVault sync prompt of the macOS client.
	/// </summary>
	[ComVisible(true),
	InterfaceType(ComInterfaceType.InterfaceIsDual),
	Guid("079D9430-F1EF-4901-AE3D-AF4873710E77")]
	public interface IAdmSelfServiceClientSettings5 : IAdmSelfServiceClientSettings4
	{
		/// <summary>
		/// Switches the FileVault sync prompt on or off.
		/// </summary>
		bool FileVaultSyncPromptEnabled { get; set; }

		/// <summary>
		/// Gets the texts of the FileVault sync prompt.
		/// </summary>
		IAdmFileVaultSyncPromptSettings GetFileVaultSyncPromptSettings();

		/// <summary>
		/// Sets the texts of the FileVault sync prompt.
		/// </summary>
		void SetFileVaultSyncPromptSettings(IAdmFileVaultSyncPromptSettings settingsArg);
	}
}
