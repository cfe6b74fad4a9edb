using Daldalio.Adaxes.Web.Core.Utils;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Provider
{
	/// <remarks>
	/// PASSIVE object. All methods has to be completed immediatly,
	/// without calling async functions.
	/// </remarks>
	public interface IWebUIConfigurationSnapshotModifier
	{
		string Id { get; }

		/// <summary>
		/// Used to order modifiers when several change one snapshot.
		/// </summary>
		int Priority { get; }

		IDirectoryChangesTracker GetChangesTracker();

		/// <summary>
		/// Changes the snapshot in place and must finish synchronously, as the interface remarks
		/// require.
		/// </summary>
		void ModifyConfiguration(
			WebUIConfigurationSnapshot configuration);
	}
}
