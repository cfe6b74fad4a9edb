/*
 * A principal picker built on the directory object picker. Its search filter is narrowed by a
 * fixed LDAP condition on sAMAccountType and group type, and objectGuid and objectSid are added to
 * the properties serialized to the client. It also places a hidden list of well-known security
 * principals in the content panel and adds a checkbox labelled to show them.
 */
using System.Collections.Generic;
using System.Security.Principal;
using System.Web.UI;

using Daldalio.Adaxes;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.ManageDirectory.Controls.Exchange;
using Daldalio.Adaxes.Web.UI.Common;
using Daldalio.Adaxes.Web.UI.Common.Controls;
using Daldalio.Adaxes.Web.Utils;
using Daldalio.Adaxes.Web.UI.Common.UserControls;

using Resources;

namespace Daldalio.Adaxes.Web.UI.ManageDirectory.Controls.Exchange
{
	[ClientScriptReference(ScriptFilePath = "~/ClientSide/ManageDirectory/SelectPrincipalControl.js")]
	[ClientScriptComponentType("Daldalio.Adaxes.SelectPrincipalControl")]
	[RequiredScript(typeof(ListBox))]
	public class SelectPrincipalControl : SelectDirectoryObjectControl, ISelectPrincipalControl
	{
		#region Fields

		private SelectWellKnownSecurityPrincipalControl selectWkspControl;
		private CheckBox showWkspCheckBox;

		private const string selectWlspControlCssClass = "selectPrincipalCtrl-selectWkspCtrl";
		private const string showWkspCheckBoxCssClass = "selectPrincipalCtrl-showWkspCBox";
		#endregion Fields

		#region Overridden from ControlBase

		protected override void PopulateContentPanel()
		{
			base.PopulateContentPanel();

			// The serialized names are an array, so they are copied into a list, extended and
			// written back. Names already present are not checked, so a name the base already
			// sends appears twice.
			List<string> propNames = new List<string>();
			foreach (string propName in PropertyNamesSerializedToClientSide)
			{
				propNames.Add(propName);
			}

			propNames.Add("objectGuid");
			propNames.Add("objectSid");
			PropertyNamesSerializedToClientSide = propNames.ToArray();

			selectWkspControl = new SelectWellKnownSecurityPrincipalControl();
			selectWkspControl.ID = "SWkspCtrl";
			ContentPanel.Controls.Add(selectWkspControl);

			selectWkspControl.IconFileName = "wkprincipals.small.png";
			selectWkspControl.CssClass = selectWlspControlCssClass;
			// The list starts hidden through an inline display:none style, and the IconFileName
			// set above is used for every item it shows.
			selectWkspControl.Style.Add(HtmlTextWriterStyle.Display, "none");
		}

		#endregion Overridden from ControlBase

		#region Overridden from SelectDirectoryObjectControl

		/// <summary>
		/// When the base returns a filter, both it and the fixed condition must match. When the
		/// base returns null or empty, the fixed condition alone is the whole filter.
		/// </summary>
		protected override string BuildControlSpecificFilter()
		{
			string specificFilter = base.BuildControlSpecificFilter();
			if (!string.IsNullOrEmpty(specificFilter))
			{
				return FilterBuilder.CombineWithAnd(specificFilter, 
					"(|(sAMAccountType=805306368)(&(objectCategory=group)(groupType:1.2.840.113556.1.4.803:=2147483648)))");
			}
			return "(|(sAMAccountType=805306368)(&(objectCategory=group)(groupType:1.2.840.113556.1.4.803:=2147483648)))";
		}

		#endregion Overridden from SelectDirectoryObjectControl

		#region Overridden from ControlBase

		protected override void CreateChildControls()
		{
			base.CreateChildControls();

			this.BrowseSearchRootRollupButtonDirection = HorizontalPosition.Left;

			// It is created after the base children and added to this control's own Controls
			// rather than to ContentPanel, so it is not a child of the panel holding the list.
			showWkspCheckBox = new CheckBox();
			showWkspCheckBox.ID = "WkspCheckBox";
			Controls.Add(showWkspCheckBox);
			showWkspCheckBox.CssClass = "checkbox " + showWkspCheckBoxCssClass;
			showWkspCheckBox.Text = ManageDirectoryStrings.ShowWellKnownSecurityPrincipals;
		}

		#endregion Overridden from ControlBase
	}
}
