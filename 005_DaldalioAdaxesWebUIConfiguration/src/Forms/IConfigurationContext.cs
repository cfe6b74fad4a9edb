using Daldalio.Adaxes.Web.UI.Configuration.Settings;

namespace Daldalio.Adaxes.Web.UI.Configuration.Forms
{
	/// <summary>
	/// Gives a pane of the main window the web interface configuration selected there.
	/// </summary>
	internal interface IConfigurationContext
	{
		/// <summary>
		/// Gets the selected configuration; null when none is selected.
		/// </summary>
		WebInterfaceConfiguration GetCurrentConfiguration();

		/// <summary>Refreshes the context after a change made outside its own controls.</summary>
		void ContextChangeHandler();
	}
}
