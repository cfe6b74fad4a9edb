/*
 * Extends the simple directory object header for computer accounts with enable, disable and reset
 * actions. Load reads userAccountControl, which AddPropertiesToLoad adds to the requested
 * properties. It shows only the buttons that the current user's allowed operations permit, and
 * none at all for server trust accounts. Each action writes to the bound directory object,
 * displays the operation result on the page and redirects back to the object's view.
 */
using System;
using System.Collections.Generic;
using System.Web;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Resources;
using Daldalio.Adaxes.Web.Utils;

 namespace Daldalio.Adaxes.Web.ManageDirectory.UserControls
{
	public class ComputerHeaderPresenter
		: SimpleDirectoryObjectHeaderPresenter<IComputerHeader>
	{
		public ComputerHeaderPresenter(IComputerHeader view) : base(view)
		{
		}


		public override void Load()
		{
			base.Load();

			//checks for the computer account type
			ADS_USER_FLAG_ENUM computerFlags = View.TargetObjectInfo.GetPropertyValue<ADS_USER_FLAG_ENUM>("userAccountControl");
			// Accounts with the server trust flag get no action buttons; this early return skips
			// both the enable/disable check and the reset check.
			if ((computerFlags & ADS_USER_FLAG_ENUM.ADS_UF_SERVER_TRUST_ACCOUNT) != 0)
				return;

			//check for the allowed properties to modify and shows enable/disable action buttons 
			IAdmAllowedOperationsInfo modifyInfo = (IAdmAllowedOperationsInfo)View.TargetObjectInfo.AdmObject;
			string[] propertiesAllowedToModify = (string[])modifyInfo.PropertiesAllowedToModify;
			bool modifyInfoOk = false;
			for (int propertyIndex = 0; propertyIndex < propertiesAllowedToModify.Length; propertyIndex++)
			{
				if (StringComparer.OrdinalIgnoreCase.Equals(propertiesAllowedToModify[propertyIndex], "userAccountControl"))
					modifyInfoOk = true;
			}

			// The button offered is the opposite of the current state: a disabled account gets
			// Enable, and any other account gets Disable.
			if (modifyInfoOk)
			{
				if ((computerFlags & ADS_USER_FLAG_ENUM.ADS_UF_ACCOUNTDISABLE) != 0)
					View.DisplayEnableAccountButton();
				else
					View.DisplayDisableAccountButton();
			}

			//shows the "reset password" button if permitted
			string[] grantedExtendedRights = (string[])modifyInfo.GrantedExtendedRights;
			if (AdsiHelper.IsExtendedRightGranted(grantedExtendedRights, ExtendedRights.UserForceChangePassword))
				View.DisplayResetAccountButton();
		}


		public void DisableAccount()
		{
			SetEnabledState(false);
		}


		public void EnableAccount()
		{
			SetEnabledState(true);
		}


		public void ResetAccount()
		{
			Rdn rdn = new Rdn(((IADs)View.TargetObjectInfo.AdmObject).Name);
			// The reset password is the lowercase RDN value followed by a dollar sign, e.g. a name
			// of CN=WS01 gives "ws01$".
			string defaultComputerAccountPassword = rdn.Value.ToLowerInvariant() + "$";
			OperationResult operationResult;
			try
			{
				((IADsUser)View.TargetObjectInfo.AdmObject).SetPassword(defaultComputerAccountPassword);

				//initializes the operation result
				operationResult = OperationResult.CreateSuccessOperationResult(
					AdsiHelper.GetLastOperationInfo(View.TargetObjectInfo.AdmObject));
			}
			catch (System.Runtime.InteropServices.COMException ex)
			{
				//initializes the operation result
				operationResult = OperationResult.CreateErrorOperationResult(ex,
					AdsiHelper.GetLastOperationInfo(View.TargetObjectInfo.AdmObject));
			}

			// The path is restored before the result is displayed, so the redirect targets the
			// same object whether SetPassword succeeded or threw.
			string targetObjectPath = AdsiHelper.RestoreObjectPath(View.TargetObjectInfo.AdmObject);

			//displays the operation result
			View.Page.DisplayResult(operationResult);

			RedirectToViewObject(targetObjectPath);
		}


		private void SetEnabledState(bool enabled)
		{
			Dictionary<string, object[]> modifications = new Dictionary<string, object[]>(1, StringComparer.OrdinalIgnoreCase);
			// Enabling writes 0 and disabling writes 2, the ADS_UF_ACCOUNTDISABLE bit value that
			// Load tests.
			if (enabled)
				modifications.Add("userAccountControl", new object[] { 0 });
			else
				modifications.Add("userAccountControl", new object[] { 2 });

			Dictionary<string, int> modificationModes = new Dictionary<string, int>(1, StringComparer.OrdinalIgnoreCase);
			modificationModes.Add("userAccountControl", 2);

			string objectPath;
			// ModifyObject reports success or failure in the returned result and hands back the
			// path used for the redirect.
			OperationResult operationResult = AdsiHelper.ModifyObject(View.TargetObjectInfo.AdmObject, modifications, modificationModes, out objectPath);

			//displays the operation result
			View.Page.DisplayResult(operationResult);

			RedirectToViewObject(objectPath);
		}


		public override void AddPropertiesToLoad(UniqueItemCollection<string> propertiesToLoad)
		{
			if (propertiesToLoad == null)
				throw new ArgumentNullException("propertiesToLoad");

			base.AddPropertiesToLoad(propertiesToLoad);
			// Load reads userAccountControl from the loaded properties, so it must be requested
			// here; the collection ignores it if it was already added.
			propertiesToLoad.Add("userAccountControl");
		}
	}
}
