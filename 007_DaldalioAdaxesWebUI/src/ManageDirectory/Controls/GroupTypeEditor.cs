/*
 * Lets a user choose an Active Directory group's scope and type with two radio button lists, and
 * converts between that selection and an ADSI group-type flag value. Child controls are built
 * lazily, so Value and Enabled call EnsureChildControls before touching the lists. The Value
 * setter also records the last assigned flags in view state. The script descriptor passes those
 * flags to the client component, alongside the creation and mixed-mode properties marked for the
 * client.
 */
using System;
using System.ComponentModel;
using System.Security.Permissions;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Web.UI.Common;
using Daldalio.Adaxes.Web.UI.Common.Controls;
using Table = Daldalio.Adaxes.Web.UI.Common.Controls.Table;
using Daldalio.Adaxes.Web.UI.ClientSide;
using Label = Daldalio.Adaxes.Web.UI.Common.Controls.Label;
using TableRow = Daldalio.Adaxes.Web.UI.Common.Controls.TableRow;
using RadioButtonList = System.Web.UI.WebControls.RadioButtonList;

namespace Daldalio.Adaxes.Web.UI.ManageDirectory.Controls
{
	/// <summary>
	/// Group Type Resolvent
	/// </summary>
	[ClientScriptReference(ScriptFilePath = "~/ClientSide/ManageDirectory/GroupTypeEditor.js")]
	[ClientScriptComponentType("Daldalio.Adaxes.GroupTypeEditor")]
	[AspNetHostingPermission(SecurityAction.LinkDemand, Level = AspNetHostingPermissionLevel.Minimal)]
	[AspNetHostingPermission(SecurityAction.InheritanceDemand, Level = AspNetHostingPermissionLevel.Minimal)]
	public class GroupTypeEditor : ScriptControlBase, INamingContainer
	{
		#region Fields

		/// <summary>
		/// Positions of the scope items in the order CreateChildControls adds them. Changing the
		/// item order there requires changing these values.
		/// </summary>
		private const int scopeItemIndexLocal = 0;
		private const int scopeItemIndexGlobal = 1;
		private const int scopeItemIndexUniversal = 2;

		/// <summary>
		/// Positions of the type items. Any selection other than the security item yields a value
		/// without the security flag.
		/// </summary>
		private const int typeItemIndexSecurity = 0;
		private const int typeItemIndexDetribution = 1;

		Table mainTable;
		RadioButtonList groupScopeRadioButtonList;
		RadioButtonList groupTypeRadioButtonList;

		#endregion


		#region Overrides

		/// <summary>
		/// Get or set whether the control is enabled or not
		/// </summary>
		public override bool Enabled
		{
			get
			{
				EnsureChildControls();

				// Only the scope list is read. The setter keeps both lists in step, so this
				// reflects both unless a list is changed elsewhere.
				return groupScopeRadioButtonList.Enabled;
			}
			set
			{
				EnsureChildControls();

				groupScopeRadioButtonList.Enabled = value;
				groupTypeRadioButtonList.Enabled = value;
			}
		}


		#endregion


		#region Client-Side Properies

		/// <summary>
		/// Get or set whether current control is used to edit group being created or not
		/// </summary>
		[ClientProperty]
		[ClientPropertyName("isGroupBeingCreated")] 
		[DefaultValue(false)]
		public bool IsGroupBeingCreated
		{
			get
			{
				return ViewStateAccessor.GetValue("IsGroupBeingCreated", false);
			}
			set
			{
				ViewStateAccessor.SetValue("IsGroupBeingCreated", value);
			}
		}

		/// <summary>
		/// Get or set whether group is located in domain
		/// which is in mixed functional mode or not
		/// </summary>
		[ClientProperty]
		[ClientPropertyName("isGroupDomainInMixedMode")]
		[DefaultValue(false)]
		public bool IsGroupDomainInMixedMode
		{
			get { return ViewStateAccessor.GetValue("IsGroupDomainInMixedMode", false); }
			set { ViewStateAccessor.SetValue("IsGroupDomainInMixedMode", value); }
		}

		#endregion


		#region Public Properties

		/// <summary>
		/// Get or set selected group type value
		/// </summary>
		public ADS_GROUP_TYPE_ENUM Value
		{
			get
			{
				EnsureChildControls();

				// The value is built by OR-ing flags. Global plus Security selected gives
				// GLOBAL_GROUP | SECURITY_ENABLED, and a list with no selection contributes no
				// flag.
				ADS_GROUP_TYPE_ENUM value = 0;

				if (groupScopeRadioButtonList.SelectedIndex == scopeItemIndexLocal)
				{
					value |= ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_DOMAIN_LOCAL_GROUP;
				}
				else if (groupScopeRadioButtonList.SelectedIndex == scopeItemIndexGlobal)
				{
					value |= ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_GLOBAL_GROUP;
				}
				else if (groupScopeRadioButtonList.SelectedIndex == scopeItemIndexUniversal)
				{
					value |= ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_UNIVERSAL_GROUP;
				}

				if (groupTypeRadioButtonList.SelectedIndex == typeItemIndexSecurity)
				{
					value |= ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_SECURITY_ENABLED;
				}

				return value;
			}
			set
			{
				// Retain last set value
				LastSetGroupType = value;

				EnsureChildControls();

				// Scope flags are checked in the order local, global, universal, so the first one
				// set wins. If none is set, the scope selection is left as it was.
				if ((value & ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_DOMAIN_LOCAL_GROUP) > 0)
				{
					groupScopeRadioButtonList.SelectedIndex = scopeItemIndexLocal;
				}
				else if ((value & ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_GLOBAL_GROUP) > 0)
				{
					groupScopeRadioButtonList.SelectedIndex = scopeItemIndexGlobal;
				}
				else if ((value & ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_UNIVERSAL_GROUP) > 0)
				{
					groupScopeRadioButtonList.SelectedIndex = scopeItemIndexUniversal;
				}

				// The security flag is the high bit of the value, so it is tested with != 0.
				// Without it, the distribution item is selected.
				if ((value & ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_SECURITY_ENABLED) != 0)
				{
					groupTypeRadioButtonList.SelectedIndex = typeItemIndexSecurity;
				}
				else
				{
					groupTypeRadioButtonList.SelectedIndex = typeItemIndexDetribution;
				}
			}
		}

		#endregion


		#region Protected Properties

		protected override HtmlTextWriterTag TagKey
		{
			get
			{
				return HtmlTextWriterTag.Div;
			}
		}

		#endregion


		#region Private Properties

		/// <summary>
		/// Get or set last group type value which 
		/// was set over the <see cref="Value"/> property
		/// </summary>
		private ADS_GROUP_TYPE_ENUM LastSetGroupType
		{
			// Defaults to no flags when Value has never been assigned.
			get { return ViewStateAccessor.GetValue("LastSetGroupType", default(ADS_GROUP_TYPE_ENUM)); }
			set { ViewStateAccessor.SetValue<ADS_GROUP_TYPE_ENUM>("LastSetGroupType", value); }
		}


		#endregion


		#region Protected Methods

		protected override void BuildScriptDescriptor(ScriptControlDescriptor descriptor)
		{
			if (descriptor == null)
			{
				throw new ArgumentNullException("descriptor");
			}

			base.BuildScriptDescriptor(descriptor);

			// Sends the flags last assigned through Value to the client component, not the current
			// selection.
			descriptor.AddProperty("lastSetGroupType", LastSetGroupType);

		}

		protected override void CreateChildControls()
		{
			// Lays out one table row with a scope cell and a type cell. Each list gets a short ID
			// that is unique within this naming container.
			mainTable = new Table();
			Controls.Add(mainTable);

			TableRow mainTableRow = new TableRow();
			mainTable.Rows.Add(mainTableRow);

			mainTableRow.VerticalAlign = VerticalAlign.Top;

			TableCell groupScopeTableCell = new TableCell();
			mainTableRow.Cells.Add(groupScopeTableCell);

			groupScopeTableCell.Style[HtmlTextWriterStyle.PaddingRight] = "10px";

			Label groupScopeLabel = new Label();
			groupScopeLabel.Text = ClientStrings.GroupScope;
			groupScopeTableCell.Controls.Add(groupScopeLabel);

			this.groupScopeRadioButtonList = new RadioButtonList();
			this.groupScopeRadioButtonList.ID = "SList";
			groupScopeTableCell.Controls.Add(this.groupScopeRadioButtonList);


			ListItem li = new ListItem(ClientStrings.Local);
			this.groupScopeRadioButtonList.Items.Add(li);

			// Global here and Security below start selected, so a fresh editor reads as a global
			// security group until Value is set.
			li = new ListItem(ClientStrings.Global);
			li.Selected = true;
			this.groupScopeRadioButtonList.Items.Add(li);

			li = new ListItem(ClientStrings.Universal);
			this.groupScopeRadioButtonList.Items.Add(li);


			TableCell groupTypeTableCell = new TableCell();
			mainTableRow.Cells.Add(groupTypeTableCell);

			Label groupTypeLabel = new Label();
			groupTypeLabel.Text = ClientStrings.GroupType;
			groupTypeTableCell.Controls.Add(groupTypeLabel);

			this.groupTypeRadioButtonList = new RadioButtonList();
			this.groupTypeRadioButtonList.ID = "TList";
			groupTypeTableCell.Controls.Add(this.groupTypeRadioButtonList);

			li = new ListItem(ClientStrings.Security);
			li.Selected = true;
			this.groupTypeRadioButtonList.Items.Add(li);

			li = new ListItem(ClientStrings.Distribution);
			this.groupTypeRadioButtonList.Items.Add(li);

		}

		#endregion

	}
}
