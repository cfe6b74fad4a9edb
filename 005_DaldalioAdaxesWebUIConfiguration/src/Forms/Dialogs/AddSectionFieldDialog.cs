/*
 * A modal dialog for choosing fields to add to a section, from either of two lists picked by radio
 * button: directory properties or well-known "other" fields. On load it fills both lists, and the
 * properties that "other" fields stand in for are excluded from the property list. Property names
 * can also come from an extra dialog, from clipboard text or from a text file, one name per line;
 * these are validated, then added to the property list and selected. Pressing OK or activating an
 * item checks the selection against fields already in other sections and asks per name whether to
 * keep it. The kept names are stored for SelectedNames before the dialog closes with OK.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;

using Microsoft.Win32;

using Daldalio.Adaxes.Web.UI.Configuration.Controls;
using Daldalio.Adaxes.Web.UI.Configuration.Controls.Base;
using Daldalio.Adaxes.Web.UI.Configuration.Resources;
using Daldalio.Adaxes.Web.UI.Configuration.Utils;
using Daldalio.Adaxes.WinForms.Common.Utils;

namespace Daldalio.Adaxes.Web.UI.Configuration.Forms.Dialogs
{
    internal partial class AddSectionFieldDialog : Form
    {
        /// <summary>
        /// Case-insensitive ordinal comparison, used for the result sets, for the intersection with
        /// section field keys and for matching list items, so "Mail" and "mail" count as one name.
        /// </summary>
        private static readonly StringComparer cmp = StringComparer.OrdinalIgnoreCase;
        /// <summary>
        /// Cap on invalid names listed in a warning; at the tenth invalid name a "..." marker is
        /// added and scanning stops, so the list holds at most ten entries.
        /// </summary>
        private const Int32 messageNamesCountMax = 9;

        /// <summary>
        /// Supplies the schema, object types, control type, every section with its fields, and the
        /// index of the section being edited.
        /// </summary>
        private readonly AddSectionFieldDialogData dialogData;
        /// <summary>
        /// The dialog's result, written only by ProcessSelectedNames, which clears it at the start
        /// of each attempt.
        /// </summary>
        private readonly HashSet<string> selectedNames = new HashSet<string>(cmp);
        private readonly static CultureInfo ic = CultureInfo.InvariantCulture;

        /// <summary>
        /// Initializes a new instance of the <see cref="AddSectionFieldDialog"/> class.
        /// </summary>
        /// <param name="data">The data.</param>
        public AddSectionFieldDialog(AddSectionFieldDialogData data)
        {
            // Must run first, because the split button and the other controls used below are
            // created here.
            this.InitializeComponent();

            this.dialogData = data;

            ComponentResourceManager _Resources = new ComponentResourceManager(typeof(AddSectionFieldDialog));
            String _ButtonText = _Resources.GetString("splitButtonControl.MainButtonText");
            // Falls back to 75x23 when the resource is missing or is not a Size.
            Size _ButtonSize = _Resources.GetObject("splitButtonControl.MainButtonSize") as Size? ?? new Size(75, 23);
            // The main part of the split button opens the single-property dialog; the drop-down
            // below offers the file and clipboard sources.
            this.splitButtonControl.InitMainButton(_ButtonText, _ButtonSize, this.AddExtraButtonClick);

            // Only the clipboard item gets an opening handler, so that it can be disabled when the
            // clipboard holds no text.
            List<DropItemData> _DropItemDataList = new List<DropItemData>()
            {
                new DropItemData
                {
                    Text = _Resources.GetString("AddFromFileText"),
                    ClickHandler = this.AddFieldsFromFile
                },
                new DropItemData
                {
                    Text = _Resources.GetString("AddFromClipboardText"),
                    OpenningHandler = this.AddFieldsFromClipboardOpenning,
                    ClickHandler = this.AddFieldsFromClipboardClick
                }
            };
            this.splitButtonControl.InitDropDownButton(_DropItemDataList.ToArray());
        }

        /// <summary>
        /// Runs before the clipboard item is shown. The menu is never cancelled, and the item
        /// starts disabled; it is enabled only when Unicode text is present.
        /// </summary>
        private void AddFieldsFromClipboardOpenning(ToolStripItem sender, CancelEventArgs args)
        {
            args.Cancel = false;
            if (sender == null)
            {
                return;
            }

            sender.Enabled = false;
            IDataObject _Data = Clipboard.GetDataObject();
            if (_Data == null)
            {
                return;
            }

            // GetFormats(false) lists only the formats stored as they are, not ones reachable by
            // conversion; the click handler makes the same check, so the item's state and its
            // action agree.
            String[] _Formats = _Data.GetFormats(false);
            if (_Formats.Contains(DataFormats.UnicodeText))
            {
                sender.Enabled = true;
            }
        }

        private void AddFieldsFromClipboardClick(Object sender, EventArgs args)
        {
            IDataObject _Data = Clipboard.GetDataObject();
            if (_Data == null)
            {
                return;
            }

            String[] _Formats = _Data.GetFormats(false);
            if (!_Formats.Contains(DataFormats.UnicodeText))
            {
                return;
            }

            // A null or empty string ends the action quietly, with no message.
            String _Text = _Data.GetData(DataFormats.UnicodeText, false) as String;
            if (String.IsNullOrEmpty(_Text))
            {
                return;
            }

            this.AddExtraPropertyNamesFromText(_Text);
        }

        /// <summary>
        /// StringReader splits on "\r\n", "\n" or "\r". Empty lines are dropped, but lines made
        /// only of spaces are kept and left to the validation in AddExtraPropertyNames. Example:
        /// "cn\r\n\r\nmail" gives ["cn", "mail"].
        /// </summary>
        private void AddExtraPropertyNamesFromText(String text)
        {
            List<String> _Lines = new List<String>();
            using (StringReader _Reader = new StringReader(text))
            {
                String _Line = _Reader.ReadLine();
                while (_Line != null)
                {
                    if (_Line.Length >= (1))
                    {
                        _Lines.Add(_Line);
                    }

                    _Line = _Reader.ReadLine();
                }
            }

            this.AddExtraPropertyNames(_Lines.ToArray());
        }

        private void AddFieldsFromFile(Object sender, EventArgs args)
        {
            using (OpenFileDialog _Dialog = new OpenFileDialog())
            {
                _Dialog.AddExtension = true;
                _Dialog.AutoUpgradeEnabled = true;
                _Dialog.CheckFileExists = true;
                _Dialog.CheckPathExists = true;
                _Dialog.DefaultExt = ".txt";
                _Dialog.Filter = Strings.TextFilesFilterText + "|" + Strings.AllFilesFilterText;
                _Dialog.FilterIndex = (0);
                _Dialog.Multiselect = false;
                _Dialog.RestoreDirectory = true;
                _Dialog.ShowReadOnly = false;
                _Dialog.SupportMultiDottedExtensions = true;
                _Dialog.ValidateNames = true;
                _Dialog.Title = @"";

                // Any result other than OK leaves the list unchanged.
                DialogResult _CommonResult = _Dialog.ShowDialog(this);
                if (_CommonResult != DialogResult.OK)
                {
                    return;
                }

                this.ProcessFile(_Dialog.FileName);
            }
        }

        /// <summary>
        /// A path that no longer exists is ignored. Read failures are logged at information level
        /// and swallowed, so the user sees no error.
        /// </summary>
        private void ProcessFile(String fullFileName)
        {
            if (!File.Exists(fullFileName))
            {
                return;
            }

            try
            {
                this.AddExtraPropertyNamesFromText(File.ReadAllText(fullFileName));
            }
            catch (Exception _Ex)
            {
                Logger.Log(MessageType.Information, _Ex);
            }
        }

        private void AddSectionFieldDialogLoad(Object sender, EventArgs e)
        {
            this.InitializeControls();
        }

        /// <summary>
        /// The list is refilled under a wait cursor, then UpdateControls runs because the refill
        /// can change the selection and so the OK button's state.
        /// </summary>
        private void ShowAllPropertiesCheckBoxClick(Object sender, EventArgs e)
        {
            using (new WaitCursor())
            {
                this.propertyListView.ShowProperties(this.showAllPropertiesCheckBox.Checked);
                this.UpdateControls();
            }
        }

        /// <summary>
        /// Both lists' ItemActivate events also come here. The dialog stays open when
        /// ProcessSelectedNames returns false, that is when nothing is selected or the user
        /// cancelled.
        /// </summary>
        private void OkButtonClick(Object sender, EventArgs e)
        {
            if (!this.ProcessSelectedNames())
            {
                return;
            }

            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        /// <summary>
        /// Reads the selection only from the list whose radio button is checked, so a leftover
        /// selection in the inactive list is ignored.
        /// </summary>
        private Boolean ProcessSelectedNames()
        {
            // Extract properties only on radio-button selected,
            // to prevent dispite to extract from any listview.
            this.selectedNames.Clear();

            // Names come from ListViewItem.Name, not from the displayed text.
            HashSet<String> _SelectedNames = new HashSet<String>(cmp);
            if (this.propertyRadioButton.Checked && (this.propertyListView.SelectedItems.Count > 0))
            {
                _SelectedNames = new HashSet<String>(
                    this.propertyListView.SelectedItems.Cast<ListViewItem>()
                        .Select(i => i.Name).ToList(), cmp);
            }
            else if (this.otherRadioButton.Checked && (this.otherListView.SelectedItems.Count > 0))
            {
                _SelectedNames = new HashSet<String>(
                    this.otherListView.SelectedItems.Cast<ListViewItem>()
                        .Select(i => i.Name).ToList(), cmp);
            }

            // Do not continue when there is no selected names.
            // No warning is needed. In general, it's a quite normal situation...
            if (_SelectedNames.Count < (1))
            {
                return false;
            }

            // CurrentSectionIndex must be a valid index into SectionsFields. The current section
            // is skipped below, because a name already in it needs no confirmation.
            String _CurrSectionName = this.dialogData.SectionsFields[this.dialogData.CurrentSectionIndex].Item1;
            String _ConfirmTemplate = Strings.FieldExistsInSectionWannaMoveToAnotherSectionTemplate;
            for (Int32 i = 0; i < this.dialogData.SectionsFields.Count; i++)
            {
                if (this.dialogData.CurrentSectionIndex == i)
                {
                    continue;
                }

                String _SectionName = this.dialogData.SectionsFields[i].Item1;
                Dictionary<String, Dictionary<String, String>> _Fields = this.dialogData.SectionsFields[i].Item2;
                if (_Fields == null)
                {
                    continue;
                }

                // Sections whose field map is null are skipped; for the others, the selected names
                // that are already keys there are collected case-insensitively.
                String[] _Names = _SelectedNames.Intersect(_Fields.Keys, cmp).ToArray();
                if (_Names.Length < (1))
                {
                    continue;
                }

                // The loop runs over the _Names copy, so removing from _SelectedNames inside it is
                // allowed. Yes keeps the name and No drops it; a kept name found in several other
                // sections is asked about once per section, while a dropped one is not asked
                // again. Cancel aborts with nothing stored.
                foreach (String _Name in _Names)
                {
                    // The display name is resolved against the first object type only. The message
                    // gets the display name, the section that holds the field and the current
                    // section.
                    String _DisplayName = WebInterfaceSchemaHelper.GetPropertyDisplayName(_Name,
                        this.dialogData.ObjectTypes.FirstOrDefault(), this.dialogData.ServiceSchema);
                    String _ConfirmText = String.Format(AddSectionFieldDialog.ic, _ConfirmTemplate, _DisplayName, _SectionName, _CurrSectionName);
                    DialogResult _Result = MessageBox.Show(_ConfirmText, this.Text, MessageBoxButtons.YesNoCancel,
                        MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1, MainForm.CurrentCultureMessageBoxOptions);

                    switch (_Result)
                    {
                        case DialogResult.Yes:
                            continue;

                        case DialogResult.Cancel:
                            return false;

                        case DialogResult.No:
                            _SelectedNames.Remove(_Name);
                            break;

                        default:
                            throw new ArgumentOutOfRangeException("Not supported value " + _Result);
                    }
                }
            }

            // When every name was answered No, the set is empty but true is still returned, so the
            // dialog closes with OK and an empty SelectedNames.
            this.selectedNames.UnionWith(_SelectedNames);
            return true;
        }

        private void UpdateControlsEvent(Object sender, EventArgs e)
        {
            this.UpdateControls();
        }

        private void AddExtraButtonClick(Object sender, EventArgs e)
        {
            using (AddExtraPropertyDialog _Dialog = new AddExtraPropertyDialog(this.dialogData.ServiceSchema))
            {
                if (_Dialog.ShowDialog() != DialogResult.OK)
                {
                    return;
                }

                String _PropertyName = _Dialog.PropertyName;
                this.AddExtraPropertyNames(_PropertyName);
            }
        }

        /// <summary>
        /// Two passes. The first collects invalid names for one warning, and unless the user
        /// answers OK, nothing is added. The second clears the selection, then selects a matching
        /// item or adds a new one for each name; invalid names with no matching item are skipped
        /// without a message. Example: ["cn", "bad name"] warns about "bad name"; after OK only cn
        /// ends up selected.
        /// </summary>
        private void AddExtraPropertyNames(params String[] propertyNames)
        {
            List<String> _WrongNames = new List<String>(AddSectionFieldDialog.messageNamesCountMax);
            foreach (String _PropertyName in propertyNames)
            {
                LDAPDisplayNameValidator.ErrorInfo _Error = LDAPDisplayNameValidator.GetFirstError(_PropertyName);
                if (_Error == null)
                {
                    continue;
                }

                if (_WrongNames.Count >= AddSectionFieldDialog.messageNamesCountMax)
                {
                    _WrongNames.Add(@"...");
                    break;
                }

                _WrongNames.Add(_PropertyName);
            }

            if (_WrongNames.Count > (0))
            {
                DialogResult _WarningResult = this.ShowWrongNamesWarning(_WrongNames);
                if (_WarningResult != DialogResult.OK)
                {
                    return;
                }
            }

            this.propertyListView.SuspendLayout();
            this.propertyListView.SelectedItems.Clear();
            foreach (String _PropertyName in propertyNames)
            {
                ListViewItem _SameProperty = null;
                foreach (ListViewItem _ListItem in this.propertyListView.Items)
                {
                    // Matches on the second column's text, case-insensitively. An existing item is
                    // selected even when its name would fail validation, because the check below
                    // applies only to new names.
                    if (!cmp.Equals(_ListItem.SubItems[1].Text, _PropertyName))
                    {
                        continue;
                    }

                    _SameProperty = _ListItem;
                    break;
                }

                if (_SameProperty == null)
                {
                    LDAPDisplayNameValidator.ErrorInfo _Error = LDAPDisplayNameValidator.GetFirstError(_PropertyName);
                    if (_Error != null)
                    {
                        continue;
                    }

                    _SameProperty = this.propertyListView.AddProperty(_PropertyName);
                }

                _SameProperty.Selected = true;
            }

            // Scrolls the first selected item into view, so names that were added or matched are
            // shown to the user.
            if (this.propertyListView.SelectedItems.Count > 0)
            {
                this.propertyListView.EnsureVisible(this.propertyListView.SelectedItems[0].Index);
            }
            this.propertyListView.ResumeLayout(true);
        }

        /// <summary>
        /// Returns Cancel for an empty list, so callers treat that as "do not add". Names over 47
        /// characters are cut to 47 and get "...", so a 60-character name shows as 50 characters.
        /// </summary>
        private DialogResult ShowWrongNamesWarning(List<String> wrongNames)
        {
            if (wrongNames.Count < (1))
            {
                return DialogResult.Cancel;
            }

            if (wrongNames.Count < (2))
            {
                String _Name = wrongNames[0];
                if (_Name.Length > 47)
                {
                    _Name = _Name.Substring(0, 47) + "...";
                }
                String _Message = String.Format(AddSectionFieldDialog.ic, Strings.InvalidPropertyNameTextTemplate, _Name);
                DialogResult _Result = MessageBox.Show(this, _Message, Strings.InvalidPropertyNameTitle, MessageBoxButtons.OKCancel,
                    MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1, MainForm.CurrentCultureMessageBoxOptions);
                return _Result;
            }
            else
            {
                // With two or more entries, each name gets its own line indented by four spaces;
                // the "..." overflow marker appears as the last line.
                String _NamesInfo = "";
                foreach (String _Name in wrongNames)
                {
                    if (!String.IsNullOrEmpty(_NamesInfo))
                    {
                        _NamesInfo += Environment.NewLine;
                    }

                    String _N = _Name;
                    if (_N.Length > 47)
                    {
                        _N = _N.Substring(0, 47) + "...";
                    }

                    _NamesInfo += "    " + _N;
                }

                String _Message = String.Format(AddSectionFieldDialog.ic, Strings.InvalidPropertyNamesTextTemplate, _NamesInfo);
                DialogResult _Result = MessageBox.Show(this, _Message, Strings.InvalidPropertyNamesTitle, MessageBoxButtons.OKCancel,
                    MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1, MainForm.CurrentCultureMessageBoxOptions);
                return _Result;
            }
        }

        /// <summary>
        /// Uses the same radio-and-selection test as ProcessSelectedNames and drives the OK
        /// button's state.
        /// </summary>
        private Boolean HasSelected
        {
            get
            {
                if (this.propertyRadioButton.Checked && (this.propertyListView.SelectedItems.Count > 0))
                {
                    return true;
                }
                else if (this.otherRadioButton.Checked && (this.otherListView.SelectedItems.Count > 0))
                {
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Gets the selected names.
        /// </summary>
        public ICollection<String> SelectedNames
        {
            // Returns a new list each time, so callers cannot change the stored set.
            get
            {
                return this.selectedNames.ToList();
            }
        }

        /// <summary>
        /// Without a schema the user is warned but loading goes on, and the property list is
        /// initialized with the null schema. ShowOtherFields must run before ShowProperties, so
        /// that its exclusions are already in place when the property list is first filled.
        /// </summary>
        private void InitializeControls()
        {
            if (this.dialogData.ServiceSchema == null)
            {
                ComponentResourceManager _Resources = new ComponentResourceManager(typeof(AddSectionFieldDialog));
                MessageBox.Show(
                    _Resources.GetString("serviceUnavailableWarning"),
                    this.Text,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Exclamation,
                    MessageBoxDefaultButton.Button1,
                    MainForm.CurrentCultureMessageBoxOptions);
            }

            this.propertyListView.Initialize(this.dialogData.ServiceSchema);
            this.propertyListView.ObjectTypes = this.dialogData.ObjectTypes;
            // Adds four fixed names to the list's ForceShowPropertiesByDefault set before the
            // first ShowProperties call.
            AddSectionFieldDialog.AddExtraPropertiesVisibleByDefault(this.propertyListView.ForceShowPropertiesByDefault);

            // "Other" fields should track exclusion as well.
            this.ShowOtherFields();
            this.propertyListView.ShowProperties(false);

            // The "other" list is made active only when it has items and the property list is
            // empty; in every other case the property list is active.
            if (this.propertyListView.Items.Count == 0
                && this.otherListView.Items.Count > 0)
            {
                this.otherRadioButton.Checked = true;
            }
            else
            {
                this.propertyRadioButton.Checked = true;
            }

            // With no "other" fields, that radio button is disabled so the empty list cannot be
            // chosen.
            if (this.otherListView.Items.Count == 0)
            {
                this.otherRadioButton.Enabled = false;
            }

            this.UpdateControls();
        }

        private static void AddExtraPropertiesVisibleByDefault(HashSet<String> properties)
        {
            properties.Add("accountExpires");
            properties.Add("lastLogon");
            properties.Add("unicodePwd");
            properties.Add("adm-ProtectedFromDeletion");
        }

        private void ShowOtherFields()
        {
            // Only the first object type counts; a null or empty ObjectTypes gives no "other"
            // fields.
            String _ObjectType = (this.dialogData.ObjectTypes ?? new String[] { }).FirstOrDefault();
            IList<String> _OtherFields = (_ObjectType == null) ? new List<String>() : WellKnownSectionFieldsHelper.GetWellKnownSectionFields(
                _ObjectType, this.dialogData.ObjectControlType);
            String _DisplayName;
            foreach (String _FieldName in _OtherFields)
            {
                // When no display name is known, the field's own name is shown.
                if (!WellKnownSectionFieldsHelper.GetFieldDisplayName(_FieldName, out _DisplayName))
                {
                    _DisplayName = _FieldName;
                }

                ListViewItem _Item = new ListViewItem()
                {
                    Name = _FieldName,
                    Text = _DisplayName
                };
                this.otherListView.Items.Add(_Item);

                // The properties that each "other" field stands in for are added to the property
                // list's exclusion set.
                String[] _SubstProperties = WellKnownSectionFieldsHelper.GetFieldSubstitutionProperties(_FieldName);
                this.propertyListView.ExcludeProperties.UnionWith(_SubstProperties);
            }
        }

        /// <summary>
        /// The property list, the split button and the show-all check box follow the property radio
        /// button, and the check box also needs a schema. The "other" list gets the opposite state,
        /// and OK is enabled only when the active list has a selection.
        /// </summary>
        private void UpdateControls()
        {
            Boolean _Enabled = this.propertyRadioButton.Checked;

            this.splitButtonControl.Enabled = _Enabled;
            this.propertyListView.Enabled = _Enabled;
            this.showAllPropertiesCheckBox.Enabled = _Enabled && (this.dialogData.ServiceSchema != null);

            this.otherListView.Enabled = !_Enabled;

            this.okButton.Enabled = this.HasSelected;
        }
    }
}
