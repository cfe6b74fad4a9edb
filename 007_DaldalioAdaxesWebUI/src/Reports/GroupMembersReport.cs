/*
 * Lists the members of one chosen group, and optionally also the indirect members reached through
 * nested groups. CreateOptionsControl builds the group picker and the indirect-members checkbox
 * and keeps them in fields. Every other member calls EnsureOptionsControlCreated before it reads
 * those fields, so the controls exist whatever order the calls come in. InitDirectoryGridView
 * gives the grid an asynchronous member-fetching filter builder instead of a fixed LDAP filter.
 * SaveState and LoadState persist the two options as one string joined by the separator.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.Common.Controls.GridView;
using Daldalio.Adaxes.Web.UI.Common.Controls;
using Daldalio.Adaxes.Web.UI.Resources;
using Daldalio.Adaxes.Web.Utils;

using AdsHelper = Daldalio.Adaxes.Web.Utils.AdsiHelper;
using Globalization = System.Globalization;
using CheckBox = Daldalio.Adaxes.Web.UI.Common.Controls.CheckBox;
using Label = Daldalio.Adaxes.Web.UI.Common.Controls.Label;
using Panel = Daldalio.Adaxes.Web.UI.Common.Controls.Panel;
using Table = Daldalio.Adaxes.Web.UI.Common.Controls.Table;
using TableRow = Daldalio.Adaxes.Web.UI.Common.Controls.TableRow;

namespace Daldalio.Adaxes.Web.UI.Reports
{
    public class GroupMembersReport : Report
    {
        /// <summary>
        /// Joins the checkbox flag and the group DN in the saved state. LoadState splits only at
        /// the first occurrence, so colons inside the DN survive.
        /// </summary>
        private const char separator = ':';

        /// <summary>
        /// These three fields are null until CreateOptionsControl runs. Members reach them only
        /// after EnsureOptionsControlCreated.
        /// </summary>
        private DNEditor groupDNEditor;
        private RequiredValidator requiredValidatorGroupDNEditor;
        private CheckBox showIndirectMembersCheckBox;

        protected override string Description
        {
            get
            {
                return ReportsEmbeddedStrings.GroupMembersDescription;
            }
        }

        protected override string Name
        {
            get
            {
                return ReportsEmbeddedStrings.GroupMembersName;
            }
        }

        /// <summary>
        /// Builds the visible description from the chosen group's full name, and the checkbox picks
        /// which template is used. With no group selected, groupName stays null, and String.Format
        /// renders a null argument as empty text.
        /// </summary>
        protected override string OptionsSpecificDescription
        {
            get
            {
                EnsureOptionsControlCreated();

                var groupDN = groupDNEditor.Value;

                string groupName = null;
                if (!string.IsNullOrEmpty(groupDN))
                {
                    // Parses the stored DN so the helper can look up the object's full name for
                    // display.
                    var groupDNParsed = new DN(groupDN);
                    groupName = AdsHelper.GetObjectFullName(groupDNParsed);
                }

                if (showIndirectMembersCheckBox.Checked)
                {
                    return String.Format(Globalization.CultureInfo.CurrentCulture,
                        ReportsEmbeddedStrings.GroupAllMembersDescriptionTemplate, groupName);
                }

                return String.Format(Globalization.CultureInfo.CurrentCulture,
                    ReportsEmbeddedStrings.GroupDirectMembersDescriptionTemplate, groupName);
            }
        }

        /// <summary>
        /// Returns false: the rows come from the group chosen in the options, so the report does
        /// not require a search-in parameter.
        /// </summary>
        protected override bool RequireSearchInParameter
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Returns true to match InitDirectoryGridView, which sets SearchFilterAsyncBuilder rather
        /// than SearchFilter.
        /// </summary>
        public override bool SupportAsyncFilterBuilding
        {
            get
            {
                return true;
            }
        }

        protected override void InitDirectoryGridView(IDirectoryGridView gridView)
        {
            if (gridView == null) throw new ArgumentNullException("gridView");

            // Ensures the editor and the checkbox exist before the chosen DN is read.
            EnsureOptionsControlCreated();

            var groupDN = groupDNEditor.Value;
            // Builds the ADS path of the selected group and binds to it with the grid's context,
            // so the filter builder receives the group object itself.
            var groupPath = new Adsi.AdsPath("Adaxes", null, groupDN);
            Interop.Adsi.IAdmTop groupObject = AdmObjectFactory.GetObject<Interop.Adsi.IAdmTop>(
                groupPath, gridView.Context, 0);

            // The builder also gets the checkbox state, which the description property treats as
            // direct versus all members. It also gets the grid's size limit.
            gridView.SearchFilterAsyncBuilder = new FetchMembersAsyncFilterBuilder(
                showIndirectMembersCheckBox.Checked, groupObject, gridView.SizeLimit);
        }

        /// <summary>
        /// Lays out a centered two-row table. Row one holds the caption and the group picker with
        /// its validation. Row two holds the indirect-members checkbox.
        /// </summary>
        protected override Control CreateOptionsControl()
        {
            Panel result = new Panel();
            result.Controls.Add(new LiteralControl("<center>"));

            Table table = new Table();
            result.Controls.Add(table);

            TableRow row1 = new TableRow();
            table.Rows.Add(row1);

            TableCell captionCell1 = new TableCell();
            row1.Cells.Add(captionCell1);

            Label captionLabel = new Label();
            captionCell1.Controls.Add(captionLabel);
            captionLabel.Text = ReportsEmbeddedStrings.SelectGroup;

            TableCell valueCell1 = new TableCell();
            row1.Cells.Add(valueCell1);

            groupDNEditor = new DNEditor();
            valueCell1.Controls.Add(groupDNEditor);
            groupDNEditor.ID = "GroupDNEditor";
            groupDNEditor.Width = new Unit(250, UnitType.Pixel);
            groupDNEditor.CssClass = "dialogTextBox";
            groupDNEditor.DialogPage = "~/SelectObject.aspx";
            // Restricts the picker to group objects within the domain forest.
            groupDNEditor.ObjectTypes = new string[] { "group" };
            groupDNEditor.SearchOnlyInDomainForest = true;

            requiredValidatorGroupDNEditor = new RequiredValidator();
            valueCell1.Controls.Add(requiredValidatorGroupDNEditor);
            // The validator and callout IDs derive from the editor ID ("GroupDNEditorRVal", then
            // "GroupDNEditorRValEx"). ControlToValidate and TargetControlID refer to them by ID,
            // so the links hold if the editor ID changes.
            requiredValidatorGroupDNEditor.ID = groupDNEditor.ID + "RVal";
            requiredValidatorGroupDNEditor.ErrorMessage = ReportsEmbeddedStrings.UnspecifiedValue;
            requiredValidatorGroupDNEditor.ControlToValidate = groupDNEditor.ID;
            // Display None hides the validator's inline text, and the error appears through the
            // callout extender instead. The check runs with the "Generate" validation group.
            requiredValidatorGroupDNEditor.Display = ValidatorDisplay.None;
            requiredValidatorGroupDNEditor.SetFocusOnError = true;
            requiredValidatorGroupDNEditor.ValidationGroup = "Generate";

            var valExtGroupDNEditor = new ValidatorCalloutExtender();
            valueCell1.Controls.Add(valExtGroupDNEditor);
            valExtGroupDNEditor.ID = requiredValidatorGroupDNEditor.ID + "Ex";
            valExtGroupDNEditor.TargetControlID = requiredValidatorGroupDNEditor.ID;
            valExtGroupDNEditor.ErrorDescription = ReportsEmbeddedStrings.ErrorPleaseSpecifyGroup;

            TableRow row2 = new TableRow();
            table.Rows.Add(row2);

            // The caption cell of row two stays empty so the checkbox lines up under the group
            // picker.
            TableCell captionCell2 = new TableCell();
            row2.Cells.Add(captionCell2);

            TableCell valueCell2 = new TableCell();
            row2.Cells.Add(valueCell2);

            showIndirectMembersCheckBox = new CheckBox();
            valueCell2.Controls.Add(showIndirectMembersCheckBox);
            showIndirectMembersCheckBox.ID = "ShowIndirectCheckBox";
            showIndirectMembersCheckBox.Text = ReportsEmbeddedStrings.ShowIndirectMemebers;
            showIndirectMembersCheckBox.CssClass = "checkbox";
            showIndirectMembersCheckBox.ToolTip = ReportsEmbeddedStrings.ShowNestedGroupsMemebers;

            result.Controls.Add(new LiteralControl("</center>"));

            return result;
        }

        /// <summary>
        /// Restores the options from a string such as "True:CN=Sales,OU=Groups,DC=example,DC=com".
        /// A null or empty state leaves the controls unchanged, as does a missing separator or a
        /// first part that is not a bool.
        /// </summary>
        protected override void LoadState(string state)
        {
            if (string.IsNullOrEmpty(state))
                return;

            // A count of 2 splits only at the first colon. For example, "False:CN=a:b,DC=x" gives
            // "False" and "CN=a:b,DC=x".
            string[] parts = state.Split(new char[] { separator }, 2);
            if (parts.Length != 2)
                return;

            bool boolValue;
            if (!bool.TryParse(parts[0], out boolValue))
                return;

            // The controls are created only after the input has passed every check above.
            EnsureOptionsControlCreated();
            showIndirectMembersCheckBox.Checked = boolValue;
            groupDNEditor.Value = parts[1];
        }

        /// <summary>
        /// Formats the flag with the invariant culture, so it is "True" or "False" in any culture
        /// and bool.TryParse reads it back. An empty group is saved as "False:" or "True:".
        /// </summary>
        protected override string SaveState()
        {
            EnsureOptionsControlCreated();

            return showIndirectMembersCheckBox.Checked.ToString(Globalization.CultureInfo.InvariantCulture)
                + separator + groupDNEditor.Value;
        }
    }
}
