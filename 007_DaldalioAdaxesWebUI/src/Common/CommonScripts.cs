using System.Web;
using System.Web.UI;

namespace Daldalio.Adaxes.Web.UI.Common
{
	/// <summary>
	/// Contains constants related to the common scripts that are needed for the web interface.
	/// </summary>
	/// <remarks>
	/// Common script references are set based on the attributes of this class.
	/// </remarks>
	[ClientScriptReference(ScriptFilePath = "~/ClientSide/Externals/jquery.js", LoadOrder = 0)]
	[ClientScriptReference(ScriptFilePath = "~/ClientSide/Externals/jquery.ui.js", LoadOrder = 1)]
	[ClientScriptReference(ScriptFilePath = "~/ClientSide/Externals/jquery.plugins.js", LoadOrder = 1)]
	[ClientScriptReference(ResourceName = CommonScripts.StringsJSResourceName)]
	[ClientScriptReference(ScriptFilePath = "~/ClientSide/Common.js", LoadOrder = 2)]
	public static class CommonScripts
	{
		/// <summary>
		/// The name of the JavaScript resource that provides strings to the Javascript code.
		/// </summary>
		internal const string StringsScriptResourceName = "Daldalio.Adaxes.Web.UI.ClientSide.ClientStrings";
		/// <summary>
		/// The name of the JavaScript file resource containing strings for scripts.
		/// </summary>
		internal const string StringsJSResourceName = "Daldalio.Adaxes.Web.UI.ClientSide.ClientStrings.js";
	}
}
