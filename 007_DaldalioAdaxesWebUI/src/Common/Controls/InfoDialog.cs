using System.ComponentModel;
using System.Drawing.Design;
using System.Security.Permissions;
using System.Web;
using System.Web.UI;

namespace Daldalio.Adaxes.Web.UI.Common.Controls
{
	/// <summary>
	/// Represents an Info dialog window.
	/// </summary>
	[ClientScriptReference(ScriptFilePath = "~/ClientSide/Common/InfoDialog.js")]
	[ClientScriptComponentType("Daldalio.Adaxes.InfoDialog")]
	public class InfoDialog: DialogBase
	{
		/// <summary>
		/// Text of the close button.
		/// </summary>
		/// <value>The close button text.</value>
		[ClientPropertyName("closeButtonText")]
		[DefaultValue("")]
		[Localizable(true)]
		[ClientProperty]
		public string CloseButtonText
		{
			// An empty string is returned when no text has been stored in view state.
			get { return ViewStateAccessor.GetValue<string>("closeButtonText", string.Empty); }
			set { ViewStateAccessor.SetValue<string>("closeButtonText", value); }
		}
	}
}
