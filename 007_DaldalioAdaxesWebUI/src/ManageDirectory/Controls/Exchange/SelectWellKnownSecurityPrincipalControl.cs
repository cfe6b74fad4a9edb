/*
 * A div holding a filter box and a list box of well-known security principals, which is refilled
 * from WellKnownSecurityPrincipalInfo.GetAllWellKnownPrincipals at every pre-render. The private
 * ListFilterPanel contributes a text box with cue text ahead of the list. Each list item carries
 * the principal's SID string as its value, a description property shown in the list's description
 * column, and an icon named by IconFileName. The script descriptor gives the client the resolved
 * icon folder URL to go with that file name.
 */
using System;
using System.Text;
using System.Web.UI;
using System.Security.Principal;

using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.UI.Common;
using Daldalio.Adaxes.Web.UI.Common.Controls;
using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.Utils;

using Resources;

namespace Daldalio.Adaxes.Web.UI.ManageDirectory.Controls.Exchange
{
	[ClientScriptReference(ScriptFilePath = "~/ClientSide/ManageDirectory/SelectWellKnownSecurityPrincipalControl.js")]
	[ClientScriptComponentType("Daldalio.Adaxes.SelectWellKnownSecurityPrincipalControl")]
    public class SelectWellKnownSecurityPrincipalControl : ScriptControlBase
	{
		#region Fields

		private ListFilterPanel filterPanel;
		private ListBox listBox;

		private const string listBoxCssClass = "selectWkspCtrl-listBox";
		#endregion Fields

		#region class ListFilterPanel

		[ClientScriptComponentType("Daldalio.Adaxes.ListFilterPanel")]
		private class ListFilterPanel : ScriptControlBase
		{
			private const string listFilterPanelCssClass = "listFilterPanel";
			private const string listFilterPanelTextBoxCssClass = "listFilterPanel-textBox";

			/// <summary>
			/// Three classes are added after the base ones, giving the panel listFilterPanel, pane
			/// and defaultPane styling.
			/// </summary>
			protected override void BuildCssClass(StringBuilder cssClassBuilder)
			{
				if (cssClassBuilder == null)
					throw new ArgumentNullException("cssClassBuilder");

				base.BuildCssClass(cssClassBuilder);
				HtmlUtils.AddCssClass(cssClassBuilder, listFilterPanelCssClass);
				HtmlUtils.AddCssClass(cssClassBuilder, "pane");
				HtmlUtils.AddCssClass(cssClassBuilder, "defaultPane");
			}

			protected override void CreateChildControls()
			{
				base.CreateChildControls();

				TextBox filterTextBox = new TextBox();
				filterTextBox.ID = "FTBox";
				Controls.Add(filterTextBox);
				filterTextBox.CssClass = listFilterPanelTextBoxCssClass + " textBox";

				// The extender finds its text box through TargetControlID, so that value must
				// match the ID given to the text box above.
				CueTextExtender filterTextBoxExtender = new CueTextExtender();
				filterTextBoxExtender.ID = "FTBoxEx";
				Controls.Add(filterTextBoxExtender);
				filterTextBoxExtender.CueText = Strings.TypeFilterText;
                filterTextBoxExtender.TargetControlID = filterTextBox.ID;
			}

			protected override HtmlTextWriterTag TagKey
			{
				get
				{
					return HtmlTextWriterTag.Div;
				}
			}
		}
		#endregion class ListFilterPanel

		#region Overridden from ControlBase
		protected override void CreateChildControls()
		{
			base.CreateChildControls();

			filterPanel = new ListFilterPanel();
			Controls.Add(filterPanel);
			this.listBox = new ListBox();
			listBox.ID = "listBox";
			Controls.Add(listBox);
			listBox.ShowHeader = true;
			listBox.ShowIcons = true;
			// Both sizes are fixed in pixels, 748 wide and 350 high.
			listBox.Width = new System.Web.UI.WebControls.Unit(748);
			listBox.Height = new System.Web.UI.WebControls.Unit(350);
			listBox.CssClass = listBoxCssClass + " pane"; 
			listBox.ItemNameColumnTitle = ManageDirectoryStrings.Name;			

			// The column key "description" matches the property that FillWkspListBox adds to each
			// item, which is how a principal's description fills this column.
			ListBoxColumn column = new ListBoxColumn("description", Strings.Description, 3);
			listBox.Columns.Add(column);
		}


		#region Overrided members from ControlBase
		protected override HtmlTextWriterTag TagKey
		{
			get
			{
				return HtmlTextWriterTag.Div;
			}
		}
		#endregion Overrided members from ControlBase

		#region Overrided members from WebControl
		/// <summary>
		/// ASP.NET creates child controls before pre-render, so listBox exists by the time
		/// FillWkspListBox adds items to it.
		/// </summary>
		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);
			FillWkspListBox();
		}
		#endregion Overrided members from WebControl

		#endregion Overridden from ControlBase

		#region Overriden from ScriptControlBase

		protected override void BuildScriptDescriptor(ScriptControlDescriptor descriptor)
		{
			if (descriptor == null)
				throw new ArgumentNullException("descriptor");

			base.BuildScriptDescriptor(descriptor);
			// The app-relative folder is resolved to a URL the browser can use, while each item's
			// icon property holds only the file name.
			descriptor.AddProperty("objectTypeIconsDir", ResolveUrl("~/Images/ObjectTypeIcons/"));
		}

		#endregion Overriden from ScriptControlBase

		#region Props

		public string IconFileName
		{
			get
			{
				return ViewStateAccessor.GetValue("iconFileName", String.Empty);
			}
			set
			{
				ViewStateAccessor.SetValue("iconFileName", value);
			}
		}
		#endregion Props

		#region Methods
		private void FillWkspListBox()
		{
			WellKnownSecurityPrincipalInfo[] wellKnownSecurityPrincipals = WellKnownSecurityPrincipalInfo.GetAllWellKnownPrincipals();
			foreach (WellKnownSecurityPrincipalInfo information in wellKnownSecurityPrincipals)
			{
				// For a principal with description "D", the text is "<Type>:
				// <caption>\n<Description>: D" using the localized labels. Without a description,
				// only the first line is built and no description property is added, so that
				// item's column stays empty.
				ListBoxItem item = new ListBoxItem(information.DisplayName);
				StringBuilder descriptionBuilder = new StringBuilder();
				descriptionBuilder.AppendFormat("{0}: {1}", Strings.Type, Strings.WellKnownSecurityPrincipalCaption);
				if (!string.IsNullOrEmpty(information.Description))
				{
					descriptionBuilder.AppendFormat("\n{0}: {1}", Strings.Description, information.Description);
					item.Properties.Add("description", information.Description);
				}

				item.Description = descriptionBuilder.ToString();

				item.Value = information.Sid.ToString();
				listBox.Items.Add(item);

				// Every item gets the same icon, both as a built URL and as the bare file name for
				// the client.
				item.IconPath = CommonImages.BuildObjectTypeIconUrl(IconFileName);
				item.Properties.Add("icon", IconFileName);
			}
		}
		#endregion Methods
	}
}
