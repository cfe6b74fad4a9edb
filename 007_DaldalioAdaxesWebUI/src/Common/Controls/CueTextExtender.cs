using System.ComponentModel;
using System.Security.Permissions;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;


namespace Daldalio.Adaxes.Web.UI.Common.Controls
{
	/// <summary>
	/// This controls provides a solution to the common problem of enabling text clue for an ASP.NET TextBox.
	/// </summary>
	[ClientScriptComponentType("Daldalio.Adaxes.CueTextBehavior")]
	[TargetControlType(typeof(WebControl))]
	[ClientScriptReference(ScriptFilePath = "~/ClientSide/Common/CueTextBehavior.js")]
	[AspNetHostingPermission(SecurityAction.LinkDemand, Level = AspNetHostingPermissionLevel.Minimal)]
	[AspNetHostingPermission(SecurityAction.InheritanceDemand, Level = AspNetHostingPermissionLevel.Minimal)]
	public class CueTextExtender : ExtenderBase
	{
		#region Properties

		/// <summary>
		/// Gets or sets the cue text that will be displayed in the target control.
		/// </summary>
		[ClientProperty]
		[RequiredProperty]
		[ClientPropertyName("cueText")]
		[DefaultValue("")]
		public string CueText
		{
			get
			{
				return ViewStateAccessor.GetValue("CueText", string.Empty);
			}
			set
			{
				ViewStateAccessor.SetValue("CueText", value);
			}
		}

		/// <summary>
		/// Extra CSS class that the client behavior applies to its wrap element.
		/// </summary>
		[DefaultValue("")]
		[ClientProperty]
		[ClientPropertyName("wrapElementCustomCssClass")]
		public string WrapElementCustomCssClass
		{
			get
			{
				return ViewStateAccessor.GetValue("WrapElementCustomCssClass", string.Empty);
			}
			set
			{
				ViewStateAccessor.SetValue("WrapElementCustomCssClass", value);
			}
		}

		#endregion Properties
	}
}
