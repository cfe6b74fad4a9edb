using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Web.UI.WebControls;
using Resources;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Web.ManageDirectory;
using Daldalio.Adaxes.Web.ManageDirectory.Controls;
using Daldalio.Adaxes.Web.UI.ValueProcessors;

namespace Daldalio.Adaxes.Web.UI.ManageDirectory.Controls
{
	/// <summary>
	/// Property editor which will display controls needed for computer creation.
	/// </summary>
	public class CreateComputerOptionsPropertyEditor : PropertyEditor
	{
		#region controls

		private CheckBox preWindows2000ComputerCheckBox;
		private CheckBox backupDomainControllerCheckBox;

		#endregion

		/// <summary>
		/// Populates the <see cref="PropertyEditor.PropertyValuesCell"/> cell.
		/// </summary>
		protected override void PopulatePropertyValuesCell()
		{
			preWindows2000ComputerCheckBox = new CheckBox();
			preWindows2000ComputerCheckBox.Text = ManageDirectoryStrings.AssignAsPreWin2000;
			preWindows2000ComputerCheckBox.CssClass = "checkbox";
			PropertyValuesCell.Controls.Add(preWindows2000ComputerCheckBox);

			backupDomainControllerCheckBox = new CheckBox();
			backupDomainControllerCheckBox.Text = ManageDirectoryStrings.AssignAsBackupDC;
			backupDomainControllerCheckBox.CssClass = "checkbox";
			PropertyValuesCell.Controls.Add(backupDomainControllerCheckBox);
		}

		/// <summary>
		/// Shared static array. Callers of AffectedPropertyNames must not change it, because a
		/// change would affect every instance.
		/// </summary>
		private static readonly string[] affectedPropertyNames = new string[] 
		{ 
			"userAccountControl" 
		};

		/// <summary>
		/// When overridden in a derived class, gets a collection of property names affected by this editor.
		/// </summary>
		protected override IList<string> AffectedPropertyNames
		{
			get
			{
				return affectedPropertyNames;
			}
		}

		/// <summary>
		/// When overridden in a derived class, gets a value indicating if this property editor may change any property value.
		/// </summary>
		protected override bool ContainsEditableControls
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// Reloads this control with the supplied data.
		/// </summary>
		/// <param name="data">An <see cref="IDictionary{TKey,TValue}"/> object containing the data to bind to the control.</param>
		/// <exception cref="T:ArgumentNullException"><paramref name="data"/> is <see langword="null"/>.</exception>
		protected override void DataBind(IDictionary<string, PropertyInfo> data)
		{
			if (data == null)
			{
				throw new ArgumentNullException("data");
			}

			EnsureChildControls();

			PropertyInfo valueInfo;

			// If there is no userAccountControl entry, the checkboxes keep their current state.
			if (!data.TryGetValue("userAccountControl", out valueInfo))
			{
				return;
			}

			if (valueInfo.PropertyPatternItemInfo != null && valueInfo.PropertyPatternItemInfo.DefaultValueInfo != null)
			{
				try
				{
					// The default value comes from the property pattern. Only a boxed int passes
					// this cast; any other type throws InvalidCastException, which is ignored.
					int userAccountControl = (int)valueInfo.PropertyPatternItemInfo.DefaultValueInfo.DefaultValue;

					// Only the backup domain controller checkbox is set from the default; the
					// pre-Windows 2000 checkbox is never bound from data here.
					if ((userAccountControl & (int)ADS_USER_FLAG_ENUM.ADS_UF_SERVER_TRUST_ACCOUNT) != 0)
					{
						backupDomainControllerCheckBox.Checked = true;
					}
				}
				catch (InvalidCastException)
				{
					//A default value is not an integer - do nothing
				}
			}
		}

		/// <summary>
		/// Gets a collection of property modifications supplied by this control.
		/// </summary>
		/// <returns>An array of <see cref="PropertyModification"/> structures.</returns>
		protected override PropertyModification[] GetModifications()
		{
			// The mask limits which bits the modification changes. PASSWD_NOTREQD is always set.
			// Exactly one of SERVER_TRUST_ACCOUNT or WORKSTATION_TRUST_ACCOUNT is set, and the
			// other trust bit is not in the mask, so it is left unchanged.
			ADS_USER_FLAG_ENUM controlsMask = ADS_USER_FLAG_ENUM.ADS_UF_PASSWD_NOTREQD;
			ADS_USER_FLAG_ENUM flagsToSet = ADS_USER_FLAG_ENUM.ADS_UF_PASSWD_NOTREQD;

			if (backupDomainControllerCheckBox.Checked)
			{
				flagsToSet |= ADS_USER_FLAG_ENUM.ADS_UF_SERVER_TRUST_ACCOUNT;
				controlsMask |= ADS_USER_FLAG_ENUM.ADS_UF_SERVER_TRUST_ACCOUNT;
			}
			else
			{
				flagsToSet |= ADS_USER_FLAG_ENUM.ADS_UF_WORKSTATION_TRUST_ACCOUNT;
				controlsMask |= ADS_USER_FLAG_ENUM.ADS_UF_WORKSTATION_TRUST_ACCOUNT;
			}

			PropertyModification controlsUserAccountControl = new PropertyModification(
				"userAccountControl",
				(int)flagsToSet,
				(int)controlsMask);

			return new PropertyModification[] { controlsUserAccountControl };
		}

		/// <summary>
		/// Gets a value indicating if <see cref="CreateComputerOptionsPropertyEditor.preWindows2000ComputerCheckBox"/> is checked.
		/// </summary>
		public bool IsPreWindows2000ComputerCheckBoxChecked
		{
			// The pre-Windows 2000 option does not affect userAccountControl here; callers read it
			// through this property instead.
			get 
			{
				EnsureChildControls();
				return preWindows2000ComputerCheckBox.Checked; 
			}
		}
	}
}
