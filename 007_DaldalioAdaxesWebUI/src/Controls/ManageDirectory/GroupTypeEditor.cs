/*
 * Edits an Active Directory group type as two radio button lists laid out in a one-row table: one
 * for scope (domain local, global, universal) and one for security versus distribution.
 * CreateChildControls builds the lists and their defaults, and Value and Enabled call
 * EnsureChildControls first, so they work before or after the page builds the children. Value
 * converts between the list selections and ADS_GROUP_TYPE_ENUM flag bits in both directions. The
 * raw value last assigned, and the creation and mixed-mode flags, are kept through
 * ViewStateAccessor, and the raw value is added to the client script descriptor.
 */
using System;
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Daldalio.Adaxes.Interop.Adsi;
using System.Security.Permissions;

namespace Daldalio.Adaxes.Web.UI.Controls.ManageDirectory
{
    [AspNetHostingPermission(SecurityAction.LinkDemand, Level=AspNetHostingPermissionLevel.Minimal)]
    [AspNetHostingPermission(SecurityAction.InheritanceDemand, Level=AspNetHostingPermissionLevel.Minimal)]
    [Daldalio.Adaxes.Web.UI.Core.ClientScriptReference(ScriptFilePath = "~/ClientSide/Controls/ManageDirectory/GroupTypeEditorControl.js")]
    [Daldalio.Adaxes.Web.UI.Core.ClientScriptComponentType("Daldalio.Adaxes.GroupTypeEditorControl")]
    public class GroupTypeEditor : Daldalio.Adaxes.Web.UI.Core.ScriptControlBase, INamingContainer
    {
        /// <summary>
        /// These indices must match the order in which CreateChildControls adds the items: Local 0,
        /// Global 1, Universal 2 for scope, and Security 0, Distribution 1 for type. Reordering the
        /// items without changing these constants would map selections to the wrong flag bits.
        /// </summary>
        private const int scopeItemIndexLocal = 0;
        private const int scopeItemIndexGlobal = 1;
        private const int scopeItemIndexUniversal = 2;
        private const int typeItemIndexSecurity = 0;
        private const int typeItemIndexDetribution = 1;

        /// <summary>
        /// These fields are created only in CreateChildControls and are null until then, which is
        /// why every member that touches the lists calls EnsureChildControls first.
        /// </summary>
        private Table mainTable;
        private RadioButtonList groupScopeRadioButtonList;
        private RadioButtonList groupTypeRadioButtonList;

        #region Control folds

        /// <summary>
        /// Sets whether the control is enabled
        /// </summary>
        /// <value><c>true</c> if the control is enabled; otherwise, <c>false</c>.</value>
        public override bool Enabled
        {
            set
            {
                // The setter forwards the flag to both lists and does not call the base setter, so
                // the two lists carry the enabled state.
                EnsureChildControls();
                this.groupScopeRadioButtonList.Enabled = value;
                this.groupTypeRadioButtonList.Enabled = value;
            }
            get
            {
                // Builds the child controls first if needed, then reads the scope list.
                EnsureChildControls();
                // Only the scope list is read; the setter keeps both lists equal, so either one
                // reflects the value that was set.
                return this.groupScopeRadioButtonList.Enabled;
            }
        }

        #endregion

        #region Public properties

        /// <summary>
        /// Gets or sets a value indicating whether a group is being created. If <c>false</c>,
        /// the <see cref="GroupTypeEditor"/> allows to modify existing groups. If <c>true</c>,
        /// the <see cref="GroupTypeEditor"/> allows <see cref="ADT_SECURITY_GROUP"/> to be
        /// <see cref="ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_UNIVERSAL_GROUP"/> or
        /// <see cref="ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_DOMAIN_LOCAL_GROUP"/>. Available for
        /// Windows 2000, or Windows 2003 native mode domains.
        /// </summary>
        [DefaultValue(false)]
        [Daldalio.Adaxes.Web.UI.Core.ClientProperty]
        [Daldalio.Adaxes.Web.UI.Core.ClientPropertyName("isGroupBeingCreated")]
        public bool IsGroupBeingCreated
        {
            set
            {
                this.ViewStateAccessor.SetValue("IsGroupBeingCreated", value);
            }
            get
            {
                return this.ViewStateAccessor.GetValue<bool>("IsGroupBeingCreated", false);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the group domain is in mixed mode. For
        /// mixed mode domains, <see cref="GroupTypeEditor"/> only allows <see cref="ADT_SECURITY_GROUP"/>
        /// to be <see cref="ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_GLOBAL_GROUP"/>.
        /// </summary>
        [Daldalio.Adaxes.Web.UI.Core.ClientProperty]
        [Daldalio.Adaxes.Web.UI.Core.ClientPropertyName("isGroupDomainInMixedMode")]
        [DefaultValue(false)]
        public bool IsGroupDomainInMixedMode
        {
            set
            {
                this.ViewStateAccessor.SetValue("IsGroupDomainInMixedMode", value);
            }
            get
            {
                return this.ViewStateAccessor.GetValue<bool>("IsGroupDomainInMixedMode", false);
            }
        }

        /// <summary>
        /// Holds the exact value passed to Value's setter, including bits the two lists cannot
        /// show. It defaults to 0 when Value was never assigned, and BuildScriptDescriptor sends it
        /// to the client as lastSetGroupType.
        /// </summary>
        private ADS_GROUP_TYPE_ENUM LastSetGroupType
        {
            set
            {
                this.ViewStateAccessor.SetValue<ADS_GROUP_TYPE_ENUM>("LastSetGroupType", value);
            }
            get
            {
                return this.ViewStateAccessor.GetValue<ADS_GROUP_TYPE_ENUM>("LastSetGroupType", (ADS_GROUP_TYPE_ENUM)0);
            }
        }

        /// <summary>
        /// Gets or sets the group type value of the control.
        /// </summary>
        public ADS_GROUP_TYPE_ENUM Value
        {
            get
            {
                EnsureChildControls();
                // Flags are built up from zero by OR-ing one scope bit and the security bit. For
                // example, Universal with Security yields UNIVERSAL_GROUP | SECURITY_ENABLED,
                // while Distribution leaves the security bit clear. If no scope item is selected
                // (SelectedIndex -1), no scope bit is set.
                ADS_GROUP_TYPE_ENUM groupType = 0;
                if (this.groupScopeRadioButtonList.SelectedIndex == GroupTypeEditor.scopeItemIndexLocal)
                {
                    groupType |= ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_DOMAIN_LOCAL_GROUP;
                }
                else if (this.groupScopeRadioButtonList.SelectedIndex == GroupTypeEditor.scopeItemIndexGlobal)
                {
                    groupType |= ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_GLOBAL_GROUP;
                }
                else if (this.groupScopeRadioButtonList.SelectedIndex == GroupTypeEditor.scopeItemIndexUniversal)
                {
                    groupType |= ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_UNIVERSAL_GROUP;
                }

                if (this.groupTypeRadioButtonList.SelectedIndex == GroupTypeEditor.typeItemIndexSecurity)
                {
                    groupType |= ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_SECURITY_ENABLED;
                }
                return groupType;
            }
            set
            {
                // The raw value is saved before the lists are touched, so the client receives
                // exactly what was assigned even when the lists can show only part of it.
                this.LastSetGroupType = value;
                EnsureChildControls();

                // Scope bits are checked in the order domain local, global, universal, so a value
                // with several scope bits selects the first match. A value with no scope bit
                // leaves the current scope selection unchanged; for a fresh control that is
                // Global.
                if ((value & ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_DOMAIN_LOCAL_GROUP) != 0)
                {
                    this.groupScopeRadioButtonList.SelectedIndex
                        = GroupTypeEditor.scopeItemIndexLocal;
                }
                else if ((value & ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_GLOBAL_GROUP) != 0)
                {
                    this.groupScopeRadioButtonList.SelectedIndex
                        = GroupTypeEditor.scopeItemIndexGlobal;
                }
                else if ((value & ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_UNIVERSAL_GROUP) != 0)
                {
                    this.groupScopeRadioButtonList.SelectedIndex
                        = GroupTypeEditor.scopeItemIndexUniversal;
                }


                // The type list is always set: the security bit selects Security and its absence
                // selects Distribution, so a value of 0 shows Distribution.
                if ((value & ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_SECURITY_ENABLED) != 0)
                {
                    this.groupTypeRadioButtonList.SelectedIndex
                        = GroupTypeEditor.typeItemIndexSecurity;
                }
                else
                {
                    this.groupTypeRadioButtonList.SelectedIndex
                        = GroupTypeEditor.typeItemIndexDetribution;
                }
            }
        }

        #endregion

        #region Overridden methods & properties

        /// <summary>
        /// The control's outer element is rendered as a div instead of the default tag.
        /// </summary>
        protected override HtmlTextWriterTag TagKey
        {
            get
            {
                return HtmlTextWriterTag.Div;
            }
        }
        /// <summary>
        /// The base descriptor is built first, and lastSetGroupType is then added to it.
        /// </summary>
        protected override void BuildScriptDescriptor(ScriptControlDescriptor descriptor)
        {
            if (descriptor == null)
            {
                throw new ArgumentNullException("descriptor");
            }

            base.BuildScriptDescriptor(descriptor);

            descriptor.AddProperty("lastSetGroupType", this.LastSetGroupType);
        }

        /// <summary>
        /// Defaults are Global and Security, so reading Value before any assignment returns
        /// GLOBAL_GROUP | SECURITY_ENABLED. The list IDs SList and TList sit inside this naming
        /// container, so several editors on one page get distinct client IDs.
        /// </summary>
        protected override void CreateChildControls()
        {
            this.mainTable = new Table();
            this.Controls.Add(this.mainTable);

            TableRow row = new TableRow();
            this.mainTable.Rows.Add(row);

            row.VerticalAlign = VerticalAlign.Top;

            TableCell groupScopeCell = new TableCell();
            row.Cells.Add(groupScopeCell);
            // The right padding separates the scope column from the type column.
            groupScopeCell.Style[HtmlTextWriterStyle.PaddingRight] = "10px";

            Label groupScopeLabel = new Label();
            groupScopeLabel.Text = ClientStrings.GroupScope;
            groupScopeCell.Controls.Add(groupScopeLabel);

            this.groupScopeRadioButtonList = new RadioButtonList();
            this.groupScopeRadioButtonList.ID = "SList";
            groupScopeCell.Controls.Add(this.groupScopeRadioButtonList);

            ListItem item = new ListItem(ClientStrings.Local);
            this.groupScopeRadioButtonList.Items.Add(item);
            item = new ListItem(ClientStrings.Global);
            item.Selected = true;
            this.groupScopeRadioButtonList.Items.Add(item);
            item = new ListItem(ClientStrings.Universal);
            this.groupScopeRadioButtonList.Items.Add(item);

            TableCell groupTypeCell = new TableCell();
            row.Cells.Add(groupTypeCell);

            Label groupTypeLabel = new Label();
            groupTypeLabel.Text = ClientStrings.GroupType;
            groupTypeCell.Controls.Add(groupTypeLabel);

            this.groupTypeRadioButtonList = new RadioButtonList();
            this.groupTypeRadioButtonList.ID = "TList";
            groupTypeCell.Controls.Add(this.groupTypeRadioButtonList);

            item = new ListItem(ClientStrings.Security);
            item.Selected = true;
            this.groupTypeRadioButtonList.Items.Add(item);
            item = new ListItem(ClientStrings.Distribution);
            this.groupTypeRadioButtonList.Items.Add(item);

        }
        #endregion

    }
}
