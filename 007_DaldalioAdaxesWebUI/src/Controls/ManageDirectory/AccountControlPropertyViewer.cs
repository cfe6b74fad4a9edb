/*
 * Shows a target object's account options read-only, as one text line per option that is on. It
 * declares the three properties it reads, and on each binding of children rebuilds the values cell
 * from the snapshot's property list: must-change comes from a helper, can't-change from
 * adm-CanNotChangePassword, and every other line from one userAccountControl bit.
 */
using System;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Web.Utils;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Web.Directory;
using Daldalio.Adaxes.Utils;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Daldalio.Adaxes.Web.UI.Controls.ManageDirectory
{
	public class AccountControlPropertyViewer : PropertyViewer
	{
		public override void AddRequredPropertyNames(UniqueItemCollection<string> propertyNames)
		{
			if (propertyNames == null)
			{
				throw new ArgumentNullException("propertyNames");
			}

			// Registers the three properties that DataBindChildren reads from the snapshot.
			propertyNames.Add("userAccountControl");
			propertyNames.Add("pwdLastSet");
			propertyNames.Add("adm-CanNotChangePassword");
		}

		protected override void PopulatePropertyNameCell()
		{
			base.PopulatePropertyNameCell();
			PropertyDisplayName = global::Resources.ManageDirectoryStrings.AccountOptions;
		}
		
		protected override void DataBindChildren()
		{
			// Cleared first so that binding again does not append a second set of lines.
			PropertyValuesCell.Controls.Clear();

			IAdmPropertyList properties = ParentDetailsView.TargetObjectContext.Snapshot.PropertyList;
			ADS_USER_FLAG_ENUM userFlags =
				AdsiHelper.GetSinglePropertyValue<ADS_USER_FLAG_ENUM>(properties, "userAccountControl");
			bool adm_CanNotChangePassword = 
				AdsiHelper.GetSinglePropertyValue<bool>(properties, "adm-CanNotChangePassword");

			// Lines are added in a fixed order whatever the bit values; for example userFlags =
			// ACCOUNTDISABLE | DONT_EXPIRE_PASSWD gives the never-expires line followed by the
			// account-disabled line, and no flags and no must-change give an empty cell.
			if (AdsiHelper.GetUserMustChangePasswordFlag(properties))
			{
				Panel panel = new Panel();
				panel.Controls.Add(new LiteralControl(global::Resources.ManageDirectoryStrings.UserMustChangePassword));
				PropertyValuesCell.Controls.Add(panel);
			}

			// Only adm-CanNotChangePassword decides this line; the PASSWD_CANT_CHANGE bit is not
			// consulted here.
			if (adm_CanNotChangePassword)
			{
				Panel panel = new Panel();
				panel.Controls.Add(new LiteralControl(global::Resources.AccountOptionsStrings.UserCanNotChangePassword));
				PropertyValuesCell.Controls.Add(panel);
			}

			// Each remaining line is tested against one userAccountControl bit, in the same order
			// as the editor's check boxes.
			if ((userFlags & ADS_USER_FLAG_ENUM.ADS_UF_DONT_EXPIRE_PASSWD) != 0)
			{
				Panel panel = new Panel();
				panel.Controls.Add(new LiteralControl(global::Resources.AccountOptionsStrings.PasswordNeverExpired));
				PropertyValuesCell.Controls.Add(panel);
			}

			if ((userFlags & ADS_USER_FLAG_ENUM.ADS_UF_ENCRYPTED_TEXT_PASSWORD_ALLOWED) != 0)
			{
				Panel panel = new Panel();
				panel.Controls.Add(new LiteralControl(global::Resources.AccountOptionsStrings.StorePasswordReversible));
				PropertyValuesCell.Controls.Add(panel);
			}

			if ((userFlags & ADS_USER_FLAG_ENUM.ADS_UF_ACCOUNTDISABLE) != 0)
			{
				Panel panel = new Panel();
				panel.Controls.Add(new LiteralControl(global::Resources.AccountOptionsStrings.AccountDisabled));
				PropertyValuesCell.Controls.Add(panel);
			}

			if ((userFlags & ADS_USER_FLAG_ENUM.ADS_UF_SMARTCARD_REQUIRED) != 0)
			{
				Panel panel = new Panel();
				panel.Controls.Add(new LiteralControl(global::Resources.AccountOptionsStrings.SmartCardRequiredForLogon));
				PropertyValuesCell.Controls.Add(panel);
			}

			if ((userFlags & ADS_USER_FLAG_ENUM.ADS_UF_TRUSTED_FOR_DELEGATION) != 0)
			{
				Panel panel = new Panel();
				panel.Controls.Add(new LiteralControl(global::Resources.AccountOptionsStrings.AccountTrustedForDelegation));
				PropertyValuesCell.Controls.Add(panel);
			}

			if ((userFlags & ADS_USER_FLAG_ENUM.ADS_UF_NOT_DELEGATED) != 0)
			{
				Panel panel = new Panel();
				panel.Controls.Add(new LiteralControl(global::Resources.AccountOptionsStrings.AccountSensitive));
				PropertyValuesCell.Controls.Add(panel);
			}

			if ((userFlags & ADS_USER_FLAG_ENUM.ADS_UF_USE_DES_KEY_ONLY) != 0)
			{
				Panel panel = new Panel();
				panel.Controls.Add(new LiteralControl(global::Resources.AccountOptionsStrings.UseDESForAccount));
				PropertyValuesCell.Controls.Add(panel);
			}

			if ((userFlags & ADS_USER_FLAG_ENUM.ADS_UF_DONT_REQUIRE_PREAUTH) != 0)
			{
				Panel panel = new Panel();
				panel.Controls.Add(new LiteralControl(global::Resources.AccountOptionsStrings.NotRequireKerboresPreauth));
				PropertyValuesCell.Controls.Add(panel);
			}
		}
	}
}
