using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[assembly : AssemblyTitle("Daldalio.Adaxes.Web.UI")]
[assembly : AssemblyDescription("")]
[assembly : ComVisible(false)]
[assembly : AssemblyVersion("1.0.4704.0")]
[assembly : CLSCompliant(true)]

// The client strings script that CommonScripts references by resource name (ScriptManager requires it in this assembly).
[assembly : System.Web.UI.WebResource("Daldalio.Adaxes.Web.UI.ClientSide.ClientStrings.js", "text/javascript")]
[assembly : System.Web.UI.ScriptResource("Daldalio.Adaxes.Web.UI.ClientSide.ClientStrings.js", "Daldalio.Adaxes.Web.UI.ClientSide.ClientStrings", "Daldalio.Adaxes.Strings")]
