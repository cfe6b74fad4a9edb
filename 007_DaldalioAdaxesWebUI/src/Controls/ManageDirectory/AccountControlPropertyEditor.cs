/*
 * Edits a user's account options as check boxes backed by three directory properties:
 * userAccountControl, pwdLastSet and adm-CanNotChangePassword. PopulatePropertyValuesCell builds
 * the boxes, DataBind(data) stores the three PropertyEditorInfo entries and binds, and
 * DataBindChildren sets visibility, enabled state and, on first load only, checked state from
 * those entries. On submit, AddMasks and AddValues turn the boxes back into a userAccountControl
 * bit mask and value plus entries for the other two properties. The pwdLastSet value read on first
 * load is kept in control state so that later postbacks can tell whether pwdLastSet must be
 * written.
 */
using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Web.Utils;
using Daldalio.Adaxes.Interop.Adsi.DataTypes;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Web.ManageDirectory;
using System.Web.UI;
using System.Web.UI.WebControls;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Web.UI.Controls.ManageDirectory
{
	public class AccountControlPropertyEditor : PropertyEditor
	{
		#region Variables

		CheckBox userMustChangePasswordCheckBox;
		CheckBox userCanNotChangePasswordCheckBox;
		CheckBox passwordNeverExpireCheckBox;
		CheckBox storePasswordReversibleCheckBox;
		CheckBox accountDisabledCheckBox;
		CheckBox smartCardRequiredCheckBox;
		CheckBox accountTrustedForDelegationCheckBox;
		CheckBox accountSensitiveCheckBox;
		CheckBox useDESForAccountCheckBox;
		CheckBox notRequireKerboresPreauthCheckBox;

		/// <summary>
		/// Filled by DataBind(data); enable state, masks and values all read them, so those steps
		/// must run after it.
		/// </summary>
		PropertyEditorInfo userAccountControlInfo = null;
		PropertyEditorInfo pwdLastSetInfo = null;
		PropertyEditorInfo admCanNotChangePasswordInfo = null;

		/// <summary>
		/// Int64 form of the pwdLastSet value read on first load, or 0 when none was read; carried
		/// across postbacks in control state.
		/// </summary>
		long pwdLastSetLastValue;

		#endregion

		#region Public Properties

		public override bool ContainsEditableControls
		{
			get
			{
				// Reads the boxes' Enabled flags, so it is only meaningful after
				// PopulatePropertyValuesCell has created them and DataBindChildren has set their
				// enabled state.
				return
					userMustChangePasswordCheckBox.Enabled ||
					userCanNotChangePasswordCheckBox.Enabled ||
					passwordNeverExpireCheckBox.Enabled ||
					storePasswordReversibleCheckBox.Enabled ||
					accountDisabledCheckBox.Enabled ||
					smartCardRequiredCheckBox.Enabled ||
					accountTrustedForDelegationCheckBox.Enabled ||
					accountSensitiveCheckBox.Enabled ||
					useDESForAccountCheckBox.Enabled ||
					notRequireKerboresPreauthCheckBox.Enabled;
			}
		}

		#endregion

		#region Protected Methods

		protected override void PopulatePropertyNameCell()
		{
			base.PopulatePropertyNameCell();
			PropertyDisplayName = global::Resources.ManageDirectoryStrings.AccountOptions;
		}

		protected override void PopulatePropertyValuesCell()
		{
			InitCheckBox(ref userMustChangePasswordCheckBox, global::Resources.ManageDirectoryStrings.UserMustChangePassword);
			// The three password boxes get fixed IDs so that the manager added below can be handed
			// them.
			userMustChangePasswordCheckBox.ID = "MustChange";

			InitCheckBox(
				ref userCanNotChangePasswordCheckBox,
				global::Resources.AccountOptionsStrings.UserCanNotChangePassword);
			userCanNotChangePasswordCheckBox.ID = "CanNotChange";

			InitCheckBox(
				ref passwordNeverExpireCheckBox,
				global::Resources.AccountOptionsStrings.PasswordNeverExpired);
			passwordNeverExpireCheckBox.ID = "NeverExpired";

			PasswordCheckBoxesManager passwordCheckBoxesManager = new PasswordCheckBoxesManager();
			passwordCheckBoxesManager.MustChangePasswordCheckBoxID = userMustChangePasswordCheckBox.ID;
			passwordCheckBoxesManager.CanNotChangePasswordCheckBoxID = userCanNotChangePasswordCheckBox.ID;
			passwordCheckBoxesManager.PasswordNeverExpireCheckBoxID = passwordNeverExpireCheckBox.ID;
			PropertyValuesCell.Controls.Add(passwordCheckBoxesManager);

			InitCheckBox(
				ref storePasswordReversibleCheckBox,
				global::Resources.AccountOptionsStrings.StorePasswordReversible);

			InitCheckBox(
				ref accountDisabledCheckBox,
				global::Resources.AccountOptionsStrings.AccountDisabled);

			InitCheckBox(
				ref smartCardRequiredCheckBox,
				global::Resources.AccountOptionsStrings.SmartCardRequiredForLogon);

			InitCheckBox(
				ref accountTrustedForDelegationCheckBox,
				global::Resources.AccountOptionsStrings.AccountTrustedForDelegation);

			InitCheckBox(
				ref accountSensitiveCheckBox,
				global::Resources.AccountOptionsStrings.AccountSensitive);

			InitCheckBox(
				ref useDESForAccountCheckBox,
				global::Resources.AccountOptionsStrings.UseDESForAccount);

			InitCheckBox(
				ref notRequireKerboresPreauthCheckBox,
				global::Resources.AccountOptionsStrings.NotRequireKerboresPreauth);
		}

		#endregion

		#region Explicit IPropertyEditorControl Members

		public override void AddRequredPropertyNames(IDictionary<string, bool> propertyNames)
		{
			if (propertyNames == null)
			{
				throw new ArgumentNullException("propertyNames");
			}

			// Uses the indexer, so registering the same names twice leaves one entry each;
			// DataBind later throws if any of the three was not fetched.
			propertyNames["userAccountControl"] = false;
			propertyNames["pwdLastSet"] = false;
			propertyNames["adm-CanNotChangePassword"] = false;
		}

		public override void AddMasks(IDictionary<string, int> map)
		{
			if (map == null)
			{
				throw new ArgumentNullException("map");
			}

			// With userAccountControl read-only the editor claims no bits, and AddValues writes no
			// value for it either.
			if (!userAccountControlInfo.Editable)
			{
				return;
			}
			
			// For an existing object the mask lists the bits this editor controls;
			// DONT_EXPIRE_PASSWD is included only while its box is enabled.
			if (ParentFormView.TargetObjectContext.Snapshot.IsObjectBound)
			{
				int mask = 0;
				if (passwordNeverExpireCheckBox.Enabled)
				{
					mask |= (int)ADS_USER_FLAG_ENUM.ADS_UF_DONT_EXPIRE_PASSWD;
				}

				mask |=
					(int)ADS_USER_FLAG_ENUM.ADS_UF_ENCRYPTED_TEXT_PASSWORD_ALLOWED |
					(int)ADS_USER_FLAG_ENUM.ADS_UF_ACCOUNTDISABLE |
					(int)ADS_USER_FLAG_ENUM.ADS_UF_SMARTCARD_REQUIRED |
					(int)ADS_USER_FLAG_ENUM.ADS_UF_TRUSTED_FOR_DELEGATION |
					(int)ADS_USER_FLAG_ENUM.ADS_UF_NOT_DELEGATED |
					(int)ADS_USER_FLAG_ENUM.ADS_UF_USE_DES_KEY_ONLY |
					(int)ADS_USER_FLAG_ENUM.ADS_UF_DONT_REQUIRE_PREAUTH;

				// Add, unlike the indexer used for the other keys, fails on a Dictionary that
				// already holds this key.
				map.Add("userAccountControl", mask);
			}
			else
			{
				// For a new object only these three bits are in the mask.
				map.Add("userAccountControl",
					(int)ADS_USER_FLAG_ENUM.ADS_UF_DONT_EXPIRE_PASSWD |
					(int)ADS_USER_FLAG_ENUM.ADS_UF_NORMAL_ACCOUNT |
					(int)ADS_USER_FLAG_ENUM.ADS_UF_ACCOUNTDISABLE);
			}
		}

		public override void AddValues(IDictionary<string, object[]> map)
		{
			if (map == null)
			{
				throw new ArgumentNullException("map");
			}

			// A new object starts from NORMAL_ACCOUNT and an existing one from no bits; flags of
			// enabled, checked boxes are ORed in below.
			ADS_USER_FLAG_ENUM value =
				ParentFormView.TargetObjectContext.Snapshot.IsObjectBound ?
				0 :
				ADS_USER_FLAG_ENUM.ADS_UF_NORMAL_ACCOUNT;

			// Clearing must-change here and in the never-expires branch happens before the
			// pwdLastSet block reads that box, so either option suppresses a forced password
			// change. Can't-change is stored in adm-CanNotChangePassword, checked or not, rather
			// than as a userAccountControl bit.
			if (userCanNotChangePasswordCheckBox.Enabled)
			{
				if (userCanNotChangePasswordCheckBox.Checked)
				{
					userMustChangePasswordCheckBox.Checked = false;
				}
				map["adm-CanNotChangePassword"] = new object[] { userCanNotChangePasswordCheckBox.Checked };
			}

			if (passwordNeverExpireCheckBox.Enabled && passwordNeverExpireCheckBox.Checked)
			{
				userMustChangePasswordCheckBox.Checked = false;

				value |= ADS_USER_FLAG_ENUM.ADS_UF_DONT_EXPIRE_PASSWD;
			}

			// Example: an existing object with account-disabled and smart-card checked and
			// enabled, and never-expires unchecked, gives value = ACCOUNTDISABLE |
			// SMARTCARD_REQUIRED.
			value |= RetrieveCheckBoxFlagIfSelected(storePasswordReversibleCheckBox, ADS_USER_FLAG_ENUM.ADS_UF_ENCRYPTED_TEXT_PASSWORD_ALLOWED);
			value |= RetrieveCheckBoxFlagIfSelected(accountDisabledCheckBox, ADS_USER_FLAG_ENUM.ADS_UF_ACCOUNTDISABLE);
			value |= RetrieveCheckBoxFlagIfSelected(smartCardRequiredCheckBox, ADS_USER_FLAG_ENUM.ADS_UF_SMARTCARD_REQUIRED);
			value |= RetrieveCheckBoxFlagIfSelected(accountTrustedForDelegationCheckBox, ADS_USER_FLAG_ENUM.ADS_UF_TRUSTED_FOR_DELEGATION);
			value |= RetrieveCheckBoxFlagIfSelected(accountSensitiveCheckBox, ADS_USER_FLAG_ENUM.ADS_UF_NOT_DELEGATED);
			value |= RetrieveCheckBoxFlagIfSelected(useDESForAccountCheckBox, ADS_USER_FLAG_ENUM.ADS_UF_USE_DES_KEY_ONLY);
			value |= RetrieveCheckBoxFlagIfSelected(notRequireKerboresPreauthCheckBox, ADS_USER_FLAG_ENUM.ADS_UF_DONT_REQUIRE_PREAUTH);

			if (userAccountControlInfo.Editable)
			{
				map.Add("userAccountControl", new object[] { (int)value });
			}

			// pwdLastSet is written only when its state must change. For an existing object,
			// must-change checked with a nonzero last value writes a default AdsLargeInteger, and
			// unchecked with a last value of 0 writes both 32-bit halves as all ones, -1 as a
			// 64-bit value, which Active Directory takes as the current time. For a new object a
			// checked box writes the default value and an unchecked one writes nothing.
			if (userMustChangePasswordCheckBox.Enabled)
			{
				AdsLargeInteger adsiLargeIntValue = null;
				if (ParentFormView.TargetObjectContext.Snapshot.IsObjectBound)
				{
					if (userMustChangePasswordCheckBox.Checked)
					{
						if (pwdLastSetLastValue != 0)
						{
							adsiLargeIntValue = new AdsLargeInteger();
						}
					}
					else
					{
						if (pwdLastSetLastValue == 0)
						{
							adsiLargeIntValue = new AdsLargeInteger(
								unchecked((int)0xffffffff),
								unchecked((int)0xffffffff));
						}
					}
				}
				else
				{
					if (userMustChangePasswordCheckBox.Checked)
					{
						adsiLargeIntValue = new AdsLargeInteger();
					}
				}

				if (adsiLargeIntValue != null)
				{
					map["pwdLastSet"] = new object[] { adsiLargeIntValue };
				}
			}
		}

		public override void DataBind(IDictionary<string, PropertyEditorInfo> data)
		{
			if (data == null)
			{
				throw new ArgumentNullException("data");
			}

			// All three properties must have been fetched; a missing one stops binding with an
			// InvalidOperationException naming it.
			if (!data.TryGetValue("userAccountControl", out userAccountControlInfo))
			{
				string message = ExceptionHelper.FormatMessage(
					global::Resources.Strings.ErrorInfoPropertyNotFetchedTemplate,
					"userAccountControl");
				throw new InvalidOperationException(message);
			}
			
			if (!data.TryGetValue("pwdLastSet", out pwdLastSetInfo))
			{
				string message = ExceptionHelper.FormatMessage(
					global::Resources.Strings.ErrorInfoPropertyNotFetchedTemplate,
					"pwdLastSet");
				throw new InvalidOperationException(message);
			}

			if (!data.TryGetValue("adm-CanNotChangePassword", out admCanNotChangePasswordInfo))
			{
				string message = ExceptionHelper.FormatMessage(
					global::Resources.Strings.ErrorInfoPropertyNotFetchedTemplate,
					"adm-CanNotChangePassword");
				throw new InvalidOperationException(message);
			}

			// Control.DataBind raises DataBinding and then calls DataBindChildren below.
			DataBind();
		}

		#endregion

		#region Overriden Methods

		protected override void DataBindChildren()
		{
			base.DataBindChildren();

			// For a new object the row shows no property name.
			if (!ParentFormView.TargetObjectContext.Snapshot.IsObjectBound)
			{
				PropertyDisplayName = String.Empty;
			}

			SetCheckBoxesVisibility();
			SetCheckBoxesEnableState();

			// Only on first load; on a postback the boxes keep the states the user posted, which
			// AddValues then reads.
			if (!Page.IsPostBack)
				SetCheckBoxesValues();
		}

		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);
			// Without this registration ASP.NET does not call SaveControlState and
			// LoadControlState, and pwdLastSetLastValue would be 0 on every postback.
			Page.RegisterRequiresControlState(this);
		}

		protected override void LoadControlState(object savedState)
		{
			Pair myState = savedState as Pair;
			// State that was not saved as a Pair by SaveControlState goes to the base unchanged.
			if (myState == null)
			{
				base.LoadControlState(savedState);
				return;
			}

			base.LoadControlState(myState.First);
			pwdLastSetLastValue = (long)myState.Second;
		}

		protected override object SaveControlState()
		{
			return new Pair(base.SaveControlState(), pwdLastSetLastValue);
		}

		#endregion

		#region Private methods

		private void InitCheckBox(ref CheckBox checkBox, string text)
		{
			// Each box sits in its own Panel in the values cell, so boxes appear in creation order
			// and SetCheckBoxesVisibility can hide one by hiding its Parent.
			Panel div = new Panel();
			PropertyValuesCell.Controls.Add(div);

			checkBox = new CheckBox();
			checkBox.CssClass = "checkbox";
			checkBox.Text = text;
			div.Controls.Add(checkBox);
		}

		private static ADS_USER_FLAG_ENUM RetrieveCheckBoxFlagIfSelected(CheckBox checkBox, ADS_USER_FLAG_ENUM checkBoxFlag)
		{
			// A disabled box never contributes its flag, even when it is checked.
			if (checkBox.Enabled && checkBox.Checked)
			{
				return checkBoxFlag;
			}

			return 0;
		}

		private void SetCheckBoxesEnableState()
		{
			// The three password boxes need all three properties editable because AddValues may
			// write any of them; the rest depend only on userAccountControl.
			userMustChangePasswordCheckBox.Enabled =
				userAccountControlInfo.Editable &&
				pwdLastSetInfo.Editable &&
				admCanNotChangePasswordInfo.Editable;

			userCanNotChangePasswordCheckBox.Enabled =
				userAccountControlInfo.Editable &&
				pwdLastSetInfo.Editable &&
				admCanNotChangePasswordInfo.Editable;

			passwordNeverExpireCheckBox.Enabled =
				userAccountControlInfo.Editable &&
				pwdLastSetInfo.Editable &&
				admCanNotChangePasswordInfo.Editable;

			storePasswordReversibleCheckBox.Enabled = userAccountControlInfo.Editable;

			accountDisabledCheckBox.Enabled = userAccountControlInfo.Editable;
			smartCardRequiredCheckBox.Enabled = userAccountControlInfo.Editable;
			accountTrustedForDelegationCheckBox.Enabled = userAccountControlInfo.Editable;
			accountSensitiveCheckBox.Enabled = userAccountControlInfo.Editable;
			useDESForAccountCheckBox.Enabled = userAccountControlInfo.Editable;
			notRequireKerboresPreauthCheckBox.Enabled = userAccountControlInfo.Editable;
		}

		private void SetCheckBoxesVisibility()
		{
			if (!ParentFormView.TargetObjectContext.Snapshot.IsObjectBound)
			{
				// Hides the wrapping panels, leaving must-change, can't-change, never-expires and
				// account-disabled as the only options shown for a new object.
				storePasswordReversibleCheckBox.Parent.Visible = false;
				smartCardRequiredCheckBox.Parent.Visible = false;
				accountTrustedForDelegationCheckBox.Parent.Visible = false;
				accountSensitiveCheckBox.Parent.Visible = false;
				useDESForAccountCheckBox.Parent.Visible = false;
				notRequireKerboresPreauthCheckBox.Parent.Visible = false;
			}
		}

		private void SetCheckBoxesValues()
		{
			ADS_USER_FLAG_ENUM userFlags = 0;
			if (ParentFormView.TargetObjectContext.Snapshot.IsObjectBound)
			{
				// Existing object: flags come from the first fetched value, or stay 0 when none
				// was fetched.
				if (userAccountControlInfo.Values.Count > 0)
				{
					userFlags = (ADS_USER_FLAG_ENUM)userAccountControlInfo.Values[0];
				}
			}
			else
			{
				// New object: flags come from the pattern's default value; a default that cannot
				// be cast to the flag type leaves flags at 0.
				if (userAccountControlInfo.PropertyPatternInfo != null && userAccountControlInfo.PropertyPatternInfo.DefaultValue != null)
				{
					try
					{
						userFlags = (ADS_USER_FLAG_ENUM)userAccountControlInfo.PropertyPatternInfo.DefaultValue;
					}
					catch (InvalidCastException)
					{
					}
				}
			}

			IADsLargeInteger pwdLastSetVaue;
			if (pwdLastSetInfo.Values.Count > 0)
			{
				pwdLastSetVaue = (IADsLargeInteger)pwdLastSetInfo.Values[0];
				// Recorded for AddValues on later postbacks; with no fetched value the field keeps
				// 0 from first load.
				pwdLastSetLastValue = AdsLargeInteger.ToInt64(pwdLastSetVaue);
			}
			else
			{
				pwdLastSetVaue = new AdsLargeInteger();
			}

			bool adm_CanNotChangePassword = false;
			if (admCanNotChangePasswordInfo.Values.Count > 0)
			{
				adm_CanNotChangePassword = (bool)admCanNotChangePasswordInfo.Values[0];
			}

			if (ParentFormView.TargetObjectContext.Snapshot.IsObjectBound)
			{
				userMustChangePasswordCheckBox.Checked = AdsiHelper.GetUserMustChangePasswordFlag(
					pwdLastSetVaue,
					userFlags);
			}
			else
			{
				// A new object starts with must-change checked.
				userMustChangePasswordCheckBox.Checked = true;
			}

			// Can't-change is set by either adm-CanNotChangePassword or the PASSWD_CANT_CHANGE
			// bit, and either it or never-expires then clears must-change. Example: a new object
			// whose default flags include DONT_EXPIRE_PASSWD ends with must-change unchecked.
			userCanNotChangePasswordCheckBox.Checked =
				adm_CanNotChangePassword ||
				(userFlags & ADS_USER_FLAG_ENUM.ADS_UF_PASSWD_CANT_CHANGE) != 0;
			if (userCanNotChangePasswordCheckBox.Checked)
			{
				userMustChangePasswordCheckBox.Checked = false;
			}

			passwordNeverExpireCheckBox.Checked =
				(userFlags & ADS_USER_FLAG_ENUM.ADS_UF_DONT_EXPIRE_PASSWD) != 0;
			if (passwordNeverExpireCheckBox.Checked)
			{
				userMustChangePasswordCheckBox.Checked = false;
			}

			storePasswordReversibleCheckBox.Checked =
				(userFlags & ADS_USER_FLAG_ENUM.ADS_UF_ENCRYPTED_TEXT_PASSWORD_ALLOWED) != 0;

			accountDisabledCheckBox.Checked =
				(userFlags & ADS_USER_FLAG_ENUM.ADS_UF_ACCOUNTDISABLE) != 0;

			smartCardRequiredCheckBox.Checked =
				(userFlags & ADS_USER_FLAG_ENUM.ADS_UF_SMARTCARD_REQUIRED) != 0;

			accountTrustedForDelegationCheckBox.Checked =
				(userFlags & ADS_USER_FLAG_ENUM.ADS_UF_TRUSTED_FOR_DELEGATION) != 0;

			accountSensitiveCheckBox.Checked =
				(userFlags & ADS_USER_FLAG_ENUM.ADS_UF_NOT_DELEGATED) != 0;

			useDESForAccountCheckBox.Checked =
				(userFlags & ADS_USER_FLAG_ENUM.ADS_UF_USE_DES_KEY_ONLY) != 0;

			notRequireKerboresPreauthCheckBox.Checked =
				(userFlags & ADS_USER_FLAG_ENUM.ADS_UF_DONT_REQUIRE_PREAUTH) != 0;
		}
		#endregion
	}
}
