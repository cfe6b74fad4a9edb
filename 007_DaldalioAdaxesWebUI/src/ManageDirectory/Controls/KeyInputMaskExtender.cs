namespace Daldalio.Adaxes.Web.UI.ManageDirectory.Controls
{
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using Resources;
	using Daldalio.Adaxes.Web.UI.Common;
	using Daldalio.Adaxes.Web.UI.Common.Controls;

	/// <summary>
	/// Represents extender which attaches special behavior to the TextBox control.
	/// This behavior allows to exclude undesirable characters from the input.
	/// </summary>
	[TargetControlType(typeof(System.Web.UI.WebControls.TextBox))]
	[ClientScriptReference(ScriptFilePath = "~/ClientSide/ManageDirectory/KeyInputMaskBehavior.js")]
	[ClientScriptComponentType("Daldalio.Adaxes.KeyInputMaskBehavior")]
	public class KeyInputMaskExtender : ExtenderBase
	{
	}
}
