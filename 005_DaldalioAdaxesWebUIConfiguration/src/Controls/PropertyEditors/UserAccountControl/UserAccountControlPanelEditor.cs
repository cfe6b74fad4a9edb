/*
 * Shows the account-control flags that apply to one object type as a grid of checkable rows, loads
 * them from a stored integer string and writes the checked ones back as a single integer string.
 * SetData must run first: it builds one DataItem per flag, marked checked when the parsed stored
 * value has that flag, and binds the list to the grid. Rows are toggled by a click on the check
 * column, a double-click, the space key or the context menu. Each change goes through
 * FixConflicts, which keeps user and computer flags that exclude each other from being checked
 * together. Checked rows show a bold label and unchecked rows a grey one.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;

using System.ComponentModel;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Web.UI.Configuration.Controls.PropertyEditors.BaseControls;
using Daldalio.Adaxes.Web.UI.Configuration.Controls.SectionFieldParams;
using Daldalio.Adaxes.Web.UI.Configuration.Controls.SectionFieldParams.Resources;
using Daldalio.Adaxes.Web.UI.Configuration.Controls.SectionFieldParams.UserAccountControl;
using Daldalio.Adaxes.Web.UI.Configuration.Utils.Extensions;


namespace Daldalio.Adaxes.Web.UI.Configuration.Controls.PropertyEditors.UserAccountControl
{
	internal partial class UserAccountControlPanelEditor : BasePanelEditor
	{
		/// <summary>
		/// Invariant culture keeps the written integer free of locale formatting such as group
		/// separators.
		/// </summary>
		static readonly CultureInfo ci = CultureInfo.InvariantCulture;
		/// <summary>
		/// Object types are matched case-insensitively, so "User" and "user" get the same conflict
		/// rules.
		/// </summary>
		const StringComparison oic = StringComparison.OrdinalIgnoreCase;
		/// <summary>
		/// The top bit of the flag enum, given its own row and title next to the standard flags;
		/// when it is checked, the written integer is negative.
		/// </summary>
		const ADS_USER_FLAG_ENUM MustChangePasswordFlag = (ADS_USER_FLAG_ENUM)int.MinValue;

		public UserAccountControlPanelEditor()
		{
			InitializeComponent();
			InitControls();
		}

		/// <summary>
		/// Shared style instances made in SetData; many cells point at the same object, which
		/// SetDesignationStyle relies on when it compares by reference.
		/// </summary>
		private DataGridViewCellStyle checkedStyle;
		private DataGridViewCellStyle uncheckedStyle;
		/// <summary>
		/// Chooses which conflict rules FixConflicts applies: "user", "computer", or none for any
		/// other type.
		/// </summary>
		private string objectType;
		private string data;
		private ADS_USER_FLAG_ENUM enumData;


		#region BasePropertyEditor implementation

		internal override void SetData(string configTypeArg, string objectTypeArg, string propertyNameArg, string dataArg)
		{
			objectType = objectTypeArg;
			data = dataArg;
			enumData = Helper.ConvertToEnum(data);

			// The default style is cloned so that changing the colour or font does not change the
			// grid's own default.
			uncheckedStyle = grid.DefaultCellStyle.Clone();
			uncheckedStyle.ForeColor = System.Drawing.SystemColors.GrayText;

			checkedStyle = grid.DefaultCellStyle.Clone();
			checkedStyle.Font = new System.Drawing.Font(checkedStyle.Font, System.Drawing.FontStyle.Bold);

			// Styles are set after binding because bold or grey labels depend on IsChecked, which
			// is known only once rows are bound.
			grid.DataBindingComplete += delegate
			{
				foreach (DataGridViewRow row in grid.Rows)
				{
					SetDesignationStyle(row);
				}
			};
			// The grid is set to EditProgrammatically, so the check box does not flip by itself;
			// this handler flips it, and only when exactly one row is selected and the click lands
			// in the check column.
			grid.CellClick += delegate(object s, DataGridViewCellEventArgs e)
			{
				if (grid.SelectedRows.Count != 1)
				{
					return;
				}
				if (e.RowIndex < 0)
				{
					return;
				}
				if (e.ColumnIndex != isCheckedDataGridViewCheckBoxColumn.DisplayIndex)
				{
					return;
				}
				ToggleSelectedItems();
			};

			// Replaces the designer's type-only data source with a real List, which
			// GetDataFromControls needs for its cast.
			bs.DataSource = ManageDirectory.Controls.AccountControlPropertySets.For(objectType)
				.Select(o => GetItem(enumData, o))
				.ToList()
				;
		}

		internal override string GetDataFromControls()
		{
			// Before SetData the source is still a Type, not a list, so calling this too early
			// throws.
			List<DataItem> items = bs.DataSource as List<DataItem>;
			if (items == null)
				throw new InvalidOperationException();

			// Built from zero, so only the listed, checked flags reach the result. Example:
			// must-change (the top bit) plus ADS_UF_ACCOUNTDISABLE (2) gives int.MinValue + 2,
			// written as "-2147483646".
			ADS_USER_FLAG_ENUM options = 0;
			items.Where(i => i.IsChecked).Do(i => options |= i.Payload);

			string result = ((Int32)options).ToString(ci);
			return result;
		}

		internal override IEnumerable<WinForms.Common.MVP.IErrorInfo> GetErrors()
		{
			yield break;
		}

		internal override void ShowError(WinForms.Common.MVP.IErrorInfo error)
		{
		}

		internal override Control GetControlToFocus()
		{
			return grid;
		}

		#endregion


		#region Internals

		#region init

		private void InitControls()
		{
			designationDataGridViewTextBoxColumn.HeaderText = string.Empty;

			bs.ListChanged += bs_ListChanged;
			UpdateControls();
		}

		private static void UpdateControls()
		{
		}

		/// <summary>
		/// Display titles per flag; a flag not listed here falls back to its enum name in GetItem.
		/// </summary>
		private static readonly Dictionary<ADS_USER_FLAG_ENUM, string> titles = new Dictionary<ADS_USER_FLAG_ENUM, string>{
			{ MustChangePasswordFlag, Strings.UserMustChangePassword },
			{ ADS_USER_FLAG_ENUM.ADS_UF_PASSWD_CANT_CHANGE, Strings.UserCanNotChangePassword },
			{ ADS_USER_FLAG_ENUM.ADS_UF_DONT_EXPIRE_PASSWD, Strings.PasswordNeverExpired },
			{ ADS_USER_FLAG_ENUM.ADS_UF_ENCRYPTED_TEXT_PASSWORD_ALLOWED, Strings.StorePasswordReversible },
			{ ADS_USER_FLAG_ENUM.ADS_UF_ACCOUNTDISABLE, Strings.AccountDisabled },
			{ ADS_USER_FLAG_ENUM.ADS_UF_SMARTCARD_REQUIRED, Strings.SmartCardRequiredForLogon },
			{ ADS_USER_FLAG_ENUM.ADS_UF_TRUSTED_FOR_DELEGATION, Strings.AccountTrustedForDelegation },
			{ ADS_USER_FLAG_ENUM.ADS_UF_NOT_DELEGATED, Strings.AccountSensitive },
			{ ADS_USER_FLAG_ENUM.ADS_UF_USE_DES_KEY_ONLY, Strings.UseDESForAccount },
			{ ADS_USER_FLAG_ENUM.ADS_UF_DONT_REQUIRE_PREAUTH, Strings.NotRequireKerboresPreauth },
			{ ADS_USER_FLAG_ENUM.ADS_UF_WORKSTATION_TRUST_ACCOUNT, Strings.WorkstationTrustAccount },
			{ ADS_USER_FLAG_ENUM.ADS_UF_SERVER_TRUST_ACCOUNT, Strings.ServerTrustAccount },
			{ ADS_USER_FLAG_ENUM.ADS_UF_MNS_LOGON_ACCOUNT, Strings.MnsLogonAccount },
			{ ADS_USER_FLAG_ENUM.ADS_UF_PARTIAL_SECRETS_ACCOUNT, Strings.ComputerAccountForRodc },
		};

		private static DataItem GetItem(ADS_USER_FLAG_ENUM options, ADS_USER_FLAG_ENUM option)
		{
			string title;
			if (!titles.TryGetValue(option, out title))
			{
				title = option.ToString("G");
			}
			DataItem result = new DataItem
			{
				Payload = option,
				Designation = title,
				IsChecked = options.Has(option),
			};
			return result;
		}
		#endregion

		private void grid_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
		{
			if (e.RowIndex < 0)
			{
				return;
			}
			ToggleSelectedItems();
		}

		private void grid_KeyPress(object sender, KeyPressEventArgs e)
		{
			if (e.KeyChar != ' ')
			{
				return;
			}
			ToggleSelectedItems();
			e.Handled = true;
		}

		private void bs_ListChanged(object sender, ListChangedEventArgs e)
		{
			UpdateControls();
		}

		/// <summary>
		/// Flips every selected row, then applies the single-row rules when one row changed, so
		/// that change wins over its opposite, or the fixed-priority rules when several changed.
		/// </summary>
		private void ToggleSelectedItems()
		{
			foreach (DataGridViewRow row in grid.SelectedRows)
			{
				DataItem item = TryGetDataItem(row);
				if (item != null)
				{
					item.IsChecked = !item.IsChecked;
					// ensure state modification
					bs.ResetItem(row.Index);
					SetDesignationStyle(row);
				}
			}

			if (grid.SelectedRows.Count == 1)
			{
				FixConflicts(grid.SelectedRows[0].Index);
			}
			else
			{
				FixConflicts();
			}
		}

		/// <summary>
		/// Resolves conflicts by fixed priority, not by what changed last. For a user, must-change
		/// wins and clears can't-change and never-expires. For a computer, server trust clears
		/// workstation trust and partial secrets; partial secrets without workstation trust turns
		/// workstation trust on.
		/// </summary>
		private void FixConflicts()
		{
			if ("user".Equals(objectType, oic))
			{
				if (!GetFlag(MustChangePasswordFlag))
				{
					return;
				}
				SetFlag(ADS_USER_FLAG_ENUM.ADS_UF_PASSWD_CANT_CHANGE, false);
				SetFlag(ADS_USER_FLAG_ENUM.ADS_UF_DONT_EXPIRE_PASSWD, false);
			}
			else if ("computer".Equals(objectType, oic))
			{
				bool isControler = GetFlag(ADS_USER_FLAG_ENUM.ADS_UF_SERVER_TRUST_ACCOUNT);
				bool isWorkstation = GetFlag(ADS_USER_FLAG_ENUM.ADS_UF_WORKSTATION_TRUST_ACCOUNT);
				bool isRodc = GetFlag(ADS_USER_FLAG_ENUM.ADS_UF_PARTIAL_SECRETS_ACCOUNT);

				if (isControler)
				{
					SetFlag(ADS_USER_FLAG_ENUM.ADS_UF_WORKSTATION_TRUST_ACCOUNT, false);
					SetFlag(ADS_USER_FLAG_ENUM.ADS_UF_PARTIAL_SECRETS_ACCOUNT, false);
				}
				else
				{
					if (!isWorkstation && isRodc)
					{
						SetFlag(ADS_USER_FLAG_ENUM.ADS_UF_WORKSTATION_TRUST_ACCOUNT, true);
					}
				}
			}
		}

		/// <summary>
		/// Applies the rule for the one flag just toggled, so the other side gives way. Example:
		/// checking can't-change for a user clears must-change, while the global version would
		/// instead clear can't-change. Unchecking a user flag needs no change.
		/// </summary>
		private void FixConflicts(int rowIndex)
		{
			if (rowIndex < 0)
			{
				return;
			}
			if (rowIndex >= grid.Rows.Count)
			{
				return;
			}
			DataItem item = TryGetDataItem(grid.Rows[rowIndex]);
			if ("user".Equals(objectType, oic))
			{
				if (!item.IsChecked)
				{
					return;
				}
				if (MustChangePasswordFlag == item.Payload)
				{
					SetFlag(ADS_USER_FLAG_ENUM.ADS_UF_PASSWD_CANT_CHANGE, false);
					SetFlag(ADS_USER_FLAG_ENUM.ADS_UF_DONT_EXPIRE_PASSWD, false);
				}
				else if (ADS_USER_FLAG_ENUM.ADS_UF_PASSWD_CANT_CHANGE == item.Payload ||
					ADS_USER_FLAG_ENUM.ADS_UF_DONT_EXPIRE_PASSWD == item.Payload)
				{
					SetFlag(MustChangePasswordFlag, false);
				}
			}
			else if ("computer".Equals(objectType, oic))
			{
				if (ADS_USER_FLAG_ENUM.ADS_UF_SERVER_TRUST_ACCOUNT == item.Payload)
				{
					if (!item.IsChecked)
					{
						return;
					}
					SetFlag(ADS_USER_FLAG_ENUM.ADS_UF_WORKSTATION_TRUST_ACCOUNT, false);
					SetFlag(ADS_USER_FLAG_ENUM.ADS_UF_PARTIAL_SECRETS_ACCOUNT, false);
				}
				else if (ADS_USER_FLAG_ENUM.ADS_UF_WORKSTATION_TRUST_ACCOUNT == item.Payload)
				{
					if (item.IsChecked)
					{
						SetFlag(ADS_USER_FLAG_ENUM.ADS_UF_SERVER_TRUST_ACCOUNT, false);
					}
					else
					{
						// Partial secrets cannot stay on without workstation trust, so unchecking
						// workstation trust also clears it.
						SetFlag(ADS_USER_FLAG_ENUM.ADS_UF_PARTIAL_SECRETS_ACCOUNT, false);
					}
				}
				else if (ADS_USER_FLAG_ENUM.ADS_UF_PARTIAL_SECRETS_ACCOUNT == item.Payload)
				{
					if (item.IsChecked)
					{
						SetFlag(ADS_USER_FLAG_ENUM.ADS_UF_SERVER_TRUST_ACCOUNT, false);
						SetFlag(ADS_USER_FLAG_ENUM.ADS_UF_WORKSTATION_TRUST_ACCOUNT, true);
					}
				}
			}
		}

		/// <summary>
		/// Does nothing when the object type has no row for the flag or the row already holds the
		/// value, so no needless redraw happens.
		/// </summary>
		private void SetFlag(ADS_USER_FLAG_ENUM flag, bool value)
		{
			DataGridViewRow row = FindRow(flag);
			DataItem item = TryGetDataItem(row);
			if (item == null)
			{
				return;
			}
			if (value == item.IsChecked)
			{
				return;
			}
			item.IsChecked = value;
			// ensure state modification
			bs.ResetItem(row.Index);
			SetDesignationStyle(row);
		}

		/// <summary>
		/// A flag with no row counts as unchecked.
		/// </summary>
		private bool GetFlag(ADS_USER_FLAG_ENUM flag)
		{
			DataGridViewRow row = FindRow(flag);
			DataItem item = TryGetDataItem(row);
			if (item == null)
			{
				return false;
			}
			return item.IsChecked;
		}

		/// <summary>
		/// Linear scan returning the first bound row with that flag, or null.
		/// </summary>
		private DataGridViewRow FindRow(ADS_USER_FLAG_ENUM flag)
		{
			foreach (DataGridViewRow row in grid.Rows)
			{
				DataItem item = TryGetDataItem(row);
				if (item != null && item.Payload == flag)
				{
					return row;
				}
			}
			return null;
		}

		private static DataItem TryGetDataItem(DataGridViewRow row)
		{
			if (row == null)
			{
				return null;
			}
			DataItem item = row.DataBoundItem as DataItem;
			return item;
		}

		private void SetDesignationStyle(DataGridViewRow row)
		{
			if (row == null)
			{
				return;
			}
			DataItem item = row.DataBoundItem as DataItem;
			if (item == null)
			{
				return;
			}
			// The cell is found by the designation column's display position.
			DataGridViewCell cell = row.Cells[designationDataGridViewTextBoxColumn.DisplayIndex];
			if (item.IsChecked)
			{
				// Assigning only when the instance differs avoids redundant style changes on every
				// refresh.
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

		#endregion


		#region event handlers

		#region context menu

		/// <summary>
		/// After checking or unchecking every row, the fixed-priority rules run, so "check all" for
		/// a user ends with can't-change and never-expires cleared because must-change wins.
		/// </summary>
		private void SetItemsCheck(bool isChecked)
		{
			foreach (DataGridViewRow row in grid.Rows)
			{
				DataItem item = TryGetDataItem(row);
				if (item != null)
				{
					item.IsChecked = isChecked;
					// ensure state modification
					SetDesignationStyle(row);
					bs.ResetItem(row.Index);
				}
			}
			FixConflicts();
		}

		/// <summary>
		/// Each bulk command is enabled only when it would change something; with an empty grid all
		/// three are disabled. Toggle stays enabled.
		/// </summary>
		private void contextMenu_Opening(object sender, CancelEventArgs e)
		{
			bool hasUnchecked = false;
			bool hasChecked = false;
			bool hasUnselected = false;
			foreach (DataGridViewRow row in grid.Rows)
			{
				if (!row.Selected)
				{
					hasUnselected = true;
				}
				DataItem item = TryGetDataItem(row);
				if (item != null)
				{
					if (item.IsChecked)
					{
						hasChecked = true;
					}
					else
					{
						hasUnchecked = true;
					}
				}
			}
			selectAllToolStripMenuItem.Enabled = hasUnselected;
			checkAllMenuItem.Enabled = hasUnchecked;
			uncheckAllMenuItem.Enabled = hasChecked;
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
			foreach (DataGridViewRow row in grid.Rows)
			{
				row.Selected = true;
			}
		}

		#endregion

		#endregion
	}
}
