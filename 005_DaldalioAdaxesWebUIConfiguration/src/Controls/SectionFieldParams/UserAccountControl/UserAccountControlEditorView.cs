/*
 * Edits a set of account-control flags for one field as a list of check boxes. SetData parses the
 * field's "accountOptions" string into flags, turns each option offered for the object type into a
 * DataItem and binds that list through bs. Clicks, double-clicks, the space key and the context
 * menu then flip IsChecked on the bound items and restyle their text cells. GetData ORs the
 * checked flags back into one string under the same key, and IsValid and ShowSpecificError read
 * that string again to build warnings. SetData must run before GetData or validation, because
 * those need the bound list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;

using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Web.UI.Configuration.Settings;
using Daldalio.Adaxes.Web.UI.Configuration.Utils;
using Daldalio.Adaxes.Web.UI.Configuration.Utils.Extensions;
using Daldalio.Adaxes.Web.UI.Configuration.Forms;
using Daldalio.Adaxes.Web.UI.ManageDirectory.Controls;

using Daldalio.Adaxes.WinForms.Common.MVP;
using System.Windows.Forms;
using uac = Daldalio.Adaxes.Web.UI.Configuration.Controls.SectionFieldParams.Resources.Strings;

namespace Daldalio.Adaxes.Web.UI.Configuration.Controls.SectionFieldParams.UserAccountControl
{
    using ADS = ADS_USER_FLAG_ENUM;

    internal partial class UserAccountControlEditorView : Base.AbstractSectionFieldParamsEditor
    {
        private const StringComparison oic = StringComparison.OrdinalIgnoreCase;

        /// <summary>
        /// The value int.MinValue sets only the sign bit of the 32-bit value. That lets "must
        /// change password" sit in the same flag set as the directory flags: GetData ORs it in and
        /// Has tests it like any other option.
        /// </summary>
        private const ADS MustChangePasswordFlag = (ADS) int.MinValue;

        /// <summary>
        /// Flags parsed from the field data in SetData; each item's starting IsChecked comes from
        /// them.
        /// </summary>
        private ADS origOptions;

        /// <summary>
        /// Display text for each option. GetItem falls back to the enum name for an option missing
        /// here, but the warning builders index this map directly, so the password and trust
        /// entries they read must stay or a KeyNotFoundException is thrown.
        /// </summary>
        private static readonly Dictionary<ADS, string> map = new Dictionary<ADS, string>
                                                 {
                                                     {MustChangePasswordFlag, uac.UserMustChangePassword},
                                                     {ADS.ADS_UF_PASSWD_CANT_CHANGE, uac.UserCanNotChangePassword},
                                                     {ADS.ADS_UF_DONT_EXPIRE_PASSWD, uac.PasswordNeverExpired},
                                                     {ADS.ADS_UF_ENCRYPTED_TEXT_PASSWORD_ALLOWED, uac.StorePasswordReversible},
                                                     {ADS.ADS_UF_ACCOUNTDISABLE, uac.AccountDisabled},
                                                     {ADS.ADS_UF_SMARTCARD_REQUIRED, uac.SmartCardRequiredForLogon},
                                                     {ADS.ADS_UF_TRUSTED_FOR_DELEGATION, uac.AccountTrustedForDelegation},
                                                     {ADS.ADS_UF_NOT_DELEGATED, uac.AccountSensitive},
                                                     {ADS.ADS_UF_USE_DES_KEY_ONLY, uac.UseDESForAccount},
                                                     {ADS.ADS_UF_DONT_REQUIRE_PREAUTH, uac.NotRequireKerboresPreauth},
                                                     {ADS.ADS_UF_WORKSTATION_TRUST_ACCOUNT, uac.WorkstationTrustAccount},
                                                     {ADS.ADS_UF_SERVER_TRUST_ACCOUNT, uac.ServerTrustAccount},
                                                     {ADS.ADS_UF_MNS_LOGON_ACCOUNT, uac.MnsLogonAccount},
                                                     {ADS.ADS_UF_PARTIAL_SECRETS_ACCOUNT, uac.ComputerAccountForRodc}
                                                 };

        /// <summary>
        /// Shared styles for the Designation cell, both cloned from the grid default in SetData:
        /// bold text when the item is checked, grey text when it is not.
        /// </summary>
        private DataGridViewCellStyle checkedStyle;
        private DataGridViewCellStyle uncheckedStyle;

        /// <summary>
        /// Kept from SetData; the validation methods compare it case-insensitively with "user" and
        /// "computer" to pick their rules.
        /// </summary>
        private string objectType;
        /// <summary>
        /// The dialog warnings are built only when this differs from the enum's default value.
        /// </summary>
        private WebInterfaceObjectControlType objectControlType;

        /// <summary>
        /// Sections passed to SetData; GetTooltipErrors searches them for a field section that
        /// holds the create-computer-options field.
        /// </summary>
        private IList<WebInterfaceSectionSettings> sections;

        public UserAccountControlEditorView()
        {
            InitializeComponent();
            // InitializeComponent must run first, because InitControls uses the column and the
            // binding source that it creates.
            InitControls();
        }

        internal override void SetData(
            System.Windows.Forms.Control host,
            string configurationType,
            string objectTypeArg,
            string propertyName,
            string propertyDispalyName,
            Dictionary<string, string> fieldData,
            IList<WebInterfaceSectionSettings> sectionsArg,
            WebInterfaceObjectControlType objectControlTypeArg)
        {

            sections = sectionsArg;

            // ReSharper disable RedundantBaseQualifier
            base.SetData(host, configurationType, objectTypeArg, propertyName, propertyDispalyName, fieldData, sections, objectControlTypeArg);
            // ReSharper restore RedundantBaseQualifier

            this.uncheckedStyle = this.grid.DefaultCellStyle.Clone();
            // Both styles are clones, so changing them leaves the grid's default style as it was.
            uncheckedStyle.ForeColor = SystemColors.GrayText;

            this.checkedStyle = this.grid.DefaultCellStyle.Clone();
            checkedStyle.Font = new Font(checkedStyle.Font, FontStyle.Bold);

            // When binding finishes, every row gets the style that matches its IsChecked. This
            // covers the first load, which happens when bs.DataSource is set below.
            grid.DataBindingComplete += (s, e) =>
                                        {
                                            foreach (DataGridViewRow row in grid.Rows)
                                            {
                                                SetDesignationStyle(row);
                                            }
                                        };

            // The grid's edit mode is programmatic, so the check box does not change by itself; a
            // single click on it toggles through ToggleSelectedItems instead. The click must land
            // on a data row in the check box column while exactly one row is selected; with
            // several rows selected, a click changes nothing.
            grid.CellClick += (s, e) =>
                              {
                                  if (grid.SelectedRows.Count != 1) return;
                                  if (e.RowIndex < 0) return;
                                  if (e.ColumnIndex != isCheckedDataGridViewCheckBoxColumn.DisplayIndex) return;
                                  ToggleSelectedItems();
                              };

            objectType = objectTypeArg;
            objectControlType = objectControlTypeArg;

            // Throws if fieldData has no "accountOptions" entry or holds a string that Enum.Parse
            // rejects, so a bad field stops SetData before anything is bound.
            this.origOptions = ExtractAccountOptions(fieldData);

            // Builds one item for each option offered for the object type; an item starts checked
            // when origOptions contains its flag.
            var items = AccountControlPropertySets
                .For(objectType)
                .Select(o => GetItem(origOptions, o))
                .ToList()
                ;

            // GetData needs this List<DataItem> as the data source. Setting it raises
            // DataBindingComplete, which applies the row styles.
            this.bs.DataSource = items;
        }

        /// <summary>
        /// Reads the flags stored under "accountOptions". Enum.Parse accepts a name, a
        /// comma-separated list of names or a number, so it reads back what GetData writes with the
        /// "G" format.
        /// </summary>
        internal static ADS ExtractAccountOptions(Dictionary<string, string> data)
        {
            if (data == null) throw new ArgumentNullException("data");

            string s;
            // A null dictionary gives ArgumentNullException and a missing key gives
            // ArgumentOutOfRangeException. Any parse failure is also wrapped in
            // ArgumentOutOfRangeException, with the original exception as its inner exception.
            if (!data.TryGetValue("accountOptions", out s)) throw new ArgumentOutOfRangeException("data");

            try
            {
                return (ADS) Enum.Parse(typeof (ADS), s);
            }
            catch (Exception ex)
            {
                throw new ArgumentOutOfRangeException("fieldData", ex);
            }
        }

        /// <summary>
        /// Builds one grid row model from the option, its map text or enum name, and whether
        /// options contains it. Example: if options holds the account-disabled flag and option is
        /// ADS_UF_ACCOUNTDISABLE, the item gets the AccountDisabled text and IsChecked true.
        /// </summary>
        private static DataItem GetItem(ADS options, ADS option)
        {
            string des;
            if (!map.TryGetValue(option, out des)) des = option.ToString("G");

            var item = new DataItem
                       {
                           Payload = option,
                           Designation = des,
                           IsChecked = options.Has(option)
                       };

            return item;
        }

        private static readonly StringComparer cmp = StringComparer.OrdinalIgnoreCase;
        private static readonly CultureInfo ci = CultureInfo.InvariantCulture;

        /// <summary>
        /// ORs the flag of every checked item into one value. Example: with rows for
        /// ADS_UF_PASSWD_CANT_CHANGE (64) and ADS_UF_DONT_EXPIRE_PASSWD (65536) checked, op becomes
        /// 65600, which is written with the "G" format. With nothing checked, op stays 0.
        /// </summary>
        internal override Dictionary<string, string> GetData()
        {
            var list = this.bs.DataSource as List<DataItem>;
            // Throws until SetData has bound a List<DataItem>. The designer setup and Dispose
            // leave a Type as the data source instead.
            if(list == null) throw new InvalidOperationException();

            ADS op = 0;
            foreach (var item in list)
            {
                if (item.IsChecked) op |= item.Payload;
            }

            var opstr = op.ToString("G");
            // Keys in the result are looked up case-insensitively.
            var d = new Dictionary<string, string>(cmp);
            d["accountOptions"] = opstr;
            return d;
        }

        /// <summary>
        /// Any warning of either kind makes the field invalid, including the dialog warnings that
        /// ShowSpecificError lets the user accept.
        /// </summary>
        public override bool IsValid()
        {
            var tErrors = GetTooltipErrors();
            if (tErrors.Any()) return false;

            var dErrors = GetDialogErrors();
            if (dErrors.Any()) return false;

            return true;
        }

        /// <summary>
        /// Shows the first tooltip warning with an OK button only and returns true. Otherwise it
        /// shows the first dialog warning as a Yes/No question, where Yes returns false and No
        /// returns true. With no parent form, or with no warning at all, it returns false and shows
        /// nothing.
        /// </summary>
        internal override bool ShowSpecificError()
        {
            if (ParentForm == null) return false;

            var tErr = GetTooltipErrors().FirstOrDefault();
            if (tErr != null)
            {
                MessageBox.Show(ParentForm, tErr.Text, tErr.Title,
                    MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button2,
                    MainForm.CurrentCultureMessageBoxOptions);
                return true;
            }

            var dErr = GetDialogErrors().FirstOrDefault();
            if (dErr == null) return false;

            var dr = MessageBox.Show(ParentForm, dErr.Text, dErr.Title,
                MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button2,
                MainForm.CurrentCultureMessageBoxOptions);

            if (System.Windows.Forms.DialogResult.Yes == dr) return false;
            return true;
        }

        /// <summary>
        /// This is a lazy iterator: GetData runs only when enumeration starts, so each use reflects
        /// the current check boxes. It yields at most one warning. That warning is either the
        /// empty-selection one, or, for computers, the conflict one raised when any of the
        /// workstation, server or read-only-controller flags is set while some field section
        /// already holds the create-computer-options field.
        /// </summary>
        private IEnumerable<IErrorInfo> GetTooltipErrors()
        {
            var opts = GetData();
            var options = ExtractAccountOptions(opts);
            var isEmpty = options == 0;

            if (isEmpty)
            {
                yield return ErrorInfo.CreateWarning("",
                    uac.UserAccEmptyErrorCaption,
                    Web.UI.Configuration.Controls.SectionFieldParams.Resources.Strings.UserAccEmptyErrorText);
                yield break;
            }

            var isComputer = "computer".Equals(this.objectType, StringComparison.OrdinalIgnoreCase);
            var hasSections = this.sections != null && this.sections.Count > 0;
            // True when at least one of the three flags (4096, 8192, 67108864) is set.
            var hasCreationOptions = options.HasAny(ADS.ADS_UF_WORKSTATION_TRUST_ACCOUNT  //  4096
                | ADS.ADS_UF_SERVER_TRUST_ACCOUNT                   //  8192
                | ADS.ADS_UF_PARTIAL_SECRETS_ACCOUNT                // 67108864
            );
            if (isComputer && hasSections && hasCreationOptions)
            {
                foreach (var sfs in this.sections)
                {
                    // Sections that are not field sections are skipped.
                    var fs = sfs as Settings.WebInterfaceFieldSectionSettings;
                    if(fs == null) continue;
                    if(!fs.SectionFields.ContainsKey("wkfield-createComputerOptions")) continue;
                    
                    var wsText = map[ADS.ADS_UF_WORKSTATION_TRUST_ACCOUNT];
                    var srvText = map[ADS.ADS_UF_SERVER_TRUST_ACCOUNT];
                    var rodcText = map[ADS.ADS_UF_PARTIAL_SECRETS_ACCOUNT];

                    
                    var text = string.Format(ci,Configuration.Controls.SectionFieldParams.Resources.Strings.ConflictedOptionsWarningTextTemplate,
                        wsText, srvText, rodcText);

                    yield return ErrorInfo.CreateWarning("",
                        Configuration.Controls.SectionFieldParams.Resources.Strings.ConflictedOptionsWarningCaption,
                        text);
                    yield break;
                }
            }

        }

        /// <summary>
        /// This method is not an iterator itself, so GetData and ExtractAccountOptions run at the
        /// call; only the per-type method it returns defers its work. Object types other than user
        /// and computer get no warnings.
        /// </summary>
        private IEnumerable<IErrorInfo> GetDialogErrors()
        {
            var opts = GetData();
            var options = ExtractAccountOptions(opts);
            if ("user".Equals(this.objectType, StringComparison.OrdinalIgnoreCase))
            {
                return GetDialogErrorsForUser(options);
            }
            if ("computer".Equals(this.objectType, StringComparison.OrdinalIgnoreCase))
            {
                return GetDialogErrorsForComputer(options);
            }
            return new IErrorInfo[0];
        }

        /// <summary>
        /// Warns when some, but not all, of the workstation, server and partial-secrets flags are
        /// set and the control type is not the default. Each of the six mixed combinations picks
        /// its own template, and the three texts are passed in an order that differs between
        /// templates. Example: with only 4096 set, hasWS is true and the other two are false, so
        /// the first branch formats the no-server, workstation, no-RODC template.
        /// </summary>
        private IEnumerable<IErrorInfo> GetDialogErrorsForComputer(ADS options)
        {
            if ("computer".Equals(this.objectType, StringComparison.OrdinalIgnoreCase) &&
                default(WebInterfaceObjectControlType) != this.objectControlType
                )
            {
                var hasWS = options.Has(ADS.ADS_UF_WORKSTATION_TRUST_ACCOUNT); // 4096
                var hasSrv = options.Has(ADS.ADS_UF_SERVER_TRUST_ACCOUNT); // 8192
                var hasPartial = options.Has(ADS.ADS_UF_PARTIAL_SECRETS_ACCOUNT); // 67108864

                // Together with the test below, this means one or two of the three flags are set,
                // never none and never all three.
                if (!hasWS || !hasSrv || !hasPartial)
                {
                    if (hasWS || hasSrv || hasPartial)
                    {

                        var wsText = map[ADS.ADS_UF_WORKSTATION_TRUST_ACCOUNT];
                        var srvText = map[ADS.ADS_UF_SERVER_TRUST_ACCOUNT];
                        var partialText = map[ADS.ADS_UF_PARTIAL_SECRETS_ACCOUNT];

                        var caption = uac.UserAccVisibilityErrorCaption;
                        string text;
                        if(!hasSrv && hasWS && !hasPartial)
                        {
                            text = string.Format(ci, uac.Uac_noSRV_WS_noRODC_TextTemplate, srvText, wsText, partialText);
                        }
                        else if (hasSrv && !hasWS && !hasPartial)
                        {
                            text = string.Format(ci, uac.UacMultiWarningText, srvText, wsText, partialText);
                        }
                        else if (!hasSrv && !hasWS && hasPartial)
                        {
                            text = string.Format(ci, uac.Uac_noSRV_noWS_RODC_TextTemplate, srvText, wsText, partialText);
                        }
                        else if (hasSrv && hasWS && !hasPartial)
                        {
                            text = string.Format(ci, uac.Uac_SRV_WS_noRODC_TextTemplate, srvText, wsText, partialText);
                        }
                        else if (!hasSrv && hasWS && hasPartial)
                        {
                            // In this case the workstation and partial-secrets texts come first
                            // and the server text comes last.
                            text = string.Format(ci, uac.UacSingle2WarningText, wsText, partialText, srvText);
                        }
                        else if(hasSrv && !hasWS && hasPartial)
                        {
                            text = string.Format(ci, uac.Uac_SRV_noWS_RODC_TextTemplate, srvText, wsText, partialText);
                        }
                        else
                        {                            
                            yield break;
                        }

                        yield return ErrorInfo.CreateWarning("", caption, text);
                    }
                }
            }
        }

        /// <summary>
        /// Uses the same some-but-not-all rule for the three password options. Example: must-change
        /// plus cannot-change, without never-expires, takes the inner hasCannotChange branch and
        /// formats the single template with the must-change and never-expires texts. Must-change
        /// alone lists all three texts in the multi template.
        /// </summary>
        private IEnumerable<IErrorInfo> GetDialogErrorsForUser(ADS options)
        {
            if ("user".Equals(this.objectType, StringComparison.OrdinalIgnoreCase) &&
                default(WebInterfaceObjectControlType) != this.objectControlType
                )
            {
                var hasMustChange = options.Has(MustChangePasswordFlag); // MinValue
                var hasCannotChange = options.Has(ADS.ADS_UF_PASSWD_CANT_CHANGE); // 64
                var hasNeverExpire = options.Has(ADS.ADS_UF_DONT_EXPIRE_PASSWD); // 65536

                if (!hasMustChange || !hasCannotChange || !hasNeverExpire)
                {
                    if (hasMustChange || hasCannotChange || hasNeverExpire)
                    {

                        var mustChangeText = map[MustChangePasswordFlag];
                        var cannotChangeText = map[ADS.ADS_UF_PASSWD_CANT_CHANGE];
                        var neverExpireText = map[ADS.ADS_UF_DONT_EXPIRE_PASSWD];

                        var caption = uac.UserAccVisibilityErrorCaption;
                        string text;
                        if (hasMustChange)
                        {
                            if (hasCannotChange || hasNeverExpire)
                            {
                                if (hasCannotChange)
                                {
                                    text = string.Format(ci, uac.UacSingleWarningText, mustChangeText, neverExpireText);
                                }
                                else
                                {
                                    text = string.Format(ci, uac.UacSingleWarningText, mustChangeText, cannotChangeText);
                                }
                            }
                            else
                            {
                                text = string.Format(ci, uac.UacMultiWarningText, mustChangeText, cannotChangeText,
                                    neverExpireText);
                            }
                        }
                        else if (hasCannotChange && hasNeverExpire)
                        {
                            // When both of the other flags are set, their texts come first and the
                            // must-change text comes last.
                            text = string.Format(ci, uac.UacSingle2WarningText, cannotChangeText, neverExpireText, mustChangeText);
                        }
                        else if (hasCannotChange)
                        {
                            text = string.Format(ci, uac.UacSingleWarningText, cannotChangeText, mustChangeText);
                        }
                        else
                        {
                            text = string.Format(ci, uac.UacSingleWarningText, neverExpireText, mustChangeText);
                        }

                        yield return ErrorInfo.CreateWarning("", caption, text);
                    }
                }
            }
        }

        private void dataGridView1_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            // A double-click on a header gives RowIndex -1 and is ignored; a double-click on any
            // data row toggles every selected row.
            if (e.RowIndex < 0) return;
            ToggleSelectedItems();
        }

        private void GridOnKeyPress(object sender, KeyPressEventArgs e)
        {
            // Only the space character toggles; setting Handled stops the grid from processing the
            // key further.
            if (e.KeyChar != ' ') return;
            ToggleSelectedItems();
            e.Handled = true;
        }

        private void InitControls()
        {
            
            // Column headers are already hidden by the designer setup; this also clears the header
            // text on the column itself.
            this.designationDataGridViewTextBoxColumn.HeaderText = string.Empty;

            this.bs.ListChanged += BsOnListChanged;

            UpdateControls();
        }

        private static void UpdateControls()
        {

        }

        #region Events

        private void BsOnListChanged(object sender, ListChangedEventArgs e)
        {
            UpdateControls();
        }

        #endregion

        /// <summary>
        /// Inverts each selected row's item separately, so a selection with mixed states stays
        /// mixed, just flipped. ResetItem makes the binding source report the change so the check
        /// box cell repaints from the item, which is needed because the grid never edits that cell
        /// itself. The row is then restyled.
        /// </summary>
        private void ToggleSelectedItems()
        {
            foreach (var row in grid.SelectedRows.Cast<DataGridViewRow>())
            {
                var data = row.DataBoundItem as DataItem;
                if (data == null) continue;

                data.IsChecked = !data.IsChecked;
                bs.ResetItem(row.Index);

                SetDesignationStyle(row);
            }
        }

        private void SetDesignationStyle(DataGridViewRow row)
        {
            if (row == null) return;

            var data = row.DataBoundItem as DataItem;
            if (data == null) return;

            // The cell is looked up by the column's DisplayIndex, which equals its index while the
            // columns keep their designer order.
            var cell = row.Cells[this.designationDataGridViewTextBoxColumn.DisplayIndex];
            if (data.IsChecked)
            {
                // The shared style instance is assigned only when the cell does not already hold
                // it.
                if (!ReferenceEquals(cell.Style, checkedStyle))
                {
                    cell.Style = checkedStyle;
                }
            }
            else
            {
                if (!ReferenceEquals(cell.Style, uncheckedStyle))
                {
                    cell.Style = uncheckedStyle;
                }
            }
        }

        /// <summary>
        /// Sets every bound row to the same state, restyles it and refreshes it through ResetItem.
        /// Rows without a DataItem are skipped.
        /// </summary>
        private void SetItemsCheck(bool isChecked)
        {
            foreach (DataGridViewRow row in grid.Rows)
            {
                var data = row.DataBoundItem as DataItem;
                if (data == null) continue;
                data.IsChecked = isChecked;
                SetDesignationStyle(row);
                bs.ResetItem(row.Index);
            }
        }

        private void checkAllMenuItem_Click(object sender, EventArgs e)
        {
            SetItemsCheck(true);
        }

        private void uncheckAllMenuItem_Click(object sender, EventArgs e)
        {
            SetItemsCheck(false);
        }

        private void toggleToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ToggleSelectedItems();
        }

        private void selectAllToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Changes only the selection; check states stay as they are.
            foreach (DataGridViewRow row in grid.Rows)
            {
                row.Selected = true;
            }
        }

        /// <summary>
        /// Enables each menu item only when using it would change something. Example: with every
        /// row selected and checked, hasUnselected and hasUnchecked stay false, so Select All and
        /// Check All are disabled and Uncheck All stays enabled. The toggle item is not changed
        /// here.
        /// </summary>
        private void contextMenu_Opening(object sender, CancelEventArgs e)
        {
            var hasUnchecked = false;
            var hasChecked = false;
            var hasUnselected = false;

            foreach (DataGridViewRow row in grid.Rows)
            {
                if (!row.Selected) hasUnselected = true;

                var data = row.DataBoundItem as DataItem;
                if (data != null)
                {
                    if (data.IsChecked) hasChecked = true;
                    else hasUnchecked = true;
                }
            }

            selectAllToolStripMenuItem.Enabled = hasUnselected;
            checkAllMenuItem.Enabled = hasUnchecked;
            uncheckAllMenuItem.Enabled = hasChecked;
        }
    }
}
