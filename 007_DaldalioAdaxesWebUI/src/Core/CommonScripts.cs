/*
 * The attributes attach the shared client scripts to CommonScripts: the strings resource script,
 * Common.js and jquery.js. The constants hold the script resource name.
 */
using Daldalio.Adaxes.Web.UI.Utils;

namespace Daldalio.Adaxes.Web.UI.Core
{
    [ClientScriptReference(ResourceName = StringsJSResourceName)]
    [ClientScriptReference(ScriptFilePath = "~/ClientSide/Common.js")]
    [ClientScriptReference(ScriptFilePath = "~/ClientSide/jquery.js")]
    public static class CommonScripts
    {
        internal const string StringsScriptResourceName = "Daldalio.Adaxes.Web.UI.ClientSide.ClientStrings";
        /// <summary>
        /// Appends .js to the base name, which gives the resource name used by the first attribute.
        /// </summary>
        internal const string StringsJSResourceName = StringsScriptResourceName + ".js";
    }
}
