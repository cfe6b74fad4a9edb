/*
 * Abstract DialogTextBox that adds no server code of its own and differs only by referencing the
 * DialogWithControlTextBox.js client script.
 */
using System.Security.Permissions;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Daldalio.Adaxes.Web.UI.Common.Controls
{
	[ClientScriptReference(ScriptFilePath = "~/ClientSide/Common/DialogWithControlTextBox.js")]
	[AspNetHostingPermission(SecurityAction.LinkDemand, Level = AspNetHostingPermissionLevel.Minimal)]
	[AspNetHostingPermission(SecurityAction.InheritanceDemand, Level = AspNetHostingPermissionLevel.Minimal)]
	public abstract class DialogWithControlTextBox : DialogTextBox
	{
	}
}
