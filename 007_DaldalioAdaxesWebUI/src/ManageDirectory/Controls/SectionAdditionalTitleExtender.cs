namespace Daldalio.Adaxes.Web.UI.ManageDirectory.Controls
{
	using System.Web.UI;
	using Daldalio.Adaxes.Web.UI.Common;
	using Daldalio.Adaxes.Web.UI.Common.Controls;

	/// <summary>
	/// Represents extender which attaches the additional title behavior to the section pane of a
	/// directory object section (the Exchange properties section), as the other section pane
	/// extenders do through their client behaviors.
	/// </summary>
	[TargetControlType(typeof(System.Web.UI.WebControls.Panel))]
	[ClientScriptReference(ScriptFilePath = "~/ClientSide/ManageDirectory/SectionAdditionalTitleBehavior.js")]
	[ClientScriptComponentType("Daldalio.Adaxes.SectionAdditionalTitleBehavior")]
	public class SectionAdditionalTitleExtender : ExtenderBase
	{
	}
}
