/*
 * Backs the header shown for a person object. Load binds contact fields, photo state and the
 * account and password buttons from the snapshot and the object's allowed-operations info. Each
 * public action builds an attribute change and sends it through AdsiHelper, then calls
 * DisplayResult and DisplayObject with the returned path. When a password change or reset
 * completes on the signed-in user's own object, the forms ticket is rebuilt with the new password.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Interop.Adsi.Schema;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Web.Directory;
using Daldalio.Adaxes.Web.Profile;
using Daldalio.Adaxes.Web.Resources;
using Daldalio.Adaxes.Web.Security;
using Daldalio.Adaxes.Web.Utils;
using AdsiConvert=Daldalio.Adaxes.Adsi.Utils.AdsiConvert;
using FormsAuthenticationTicket=System.Web.Security.FormsAuthenticationTicket;

using OperationResult = Daldalio.Adaxes.Web.Common.OperationResult;
using OperationResultType = Daldalio.Adaxes.Web.Common.OperationResultType;

namespace Daldalio.Adaxes.Web.ManageDirectory
{
	public class PersonHeaderPresenter : DirectoryObjectHeaderPresenter<IPersonHeader>
	{
		public PersonHeaderPresenter(IPersonHeader view)
			: base(view)
		{
		}

		public override void Load()
		{
			base.Load();
			DataBindView();
		}
		
		public void SavePhoto(byte[] photoBinary)
		{
			if (photoBinary == null)
			{
				throw new ArgumentNullException("photoBinary");
			}

			OperationResult result;
			// Only GIF, JPEG and PNG content passes, judged from the bytes rather than from a file
			// name.
			FileFormat format = FileFormat.GetFileFormat(photoBinary);
			if(!FileFormat.Gif.Equals(format) && !FileFormat.Jpg.Equals(format) && !FileFormat.Png.Equals(format))
			{
				result = new OperationResult(ManageDirectoryStrings.ErrorImageFormatInvalid, OperationResultType.Error);
				View.DisplayResult(result);
				return;
			}
			
			// The limit is the schema MaxRange for thumbnailPhoto. For example, 102400 is reported
			// as 100 in the error text because of the division by 1024.
			int maxPhotoSize = GetMaxPhotoSize();

			if(photoBinary.Length > maxPhotoSize)
			{
				string error = String.Format(
					CultureInfo.CurrentCulture,
					ManageDirectoryStrings.ErrorFileToBigTemplate, 
					maxPhotoSize / 1024);
				result = new OperationResult(error, OperationResultType.Error);
				View.DisplayResult(result);
				return;
			}

			// Only thumbnailPhoto is sent, with null where the account methods pass a clear map.
			Dictionary<string, object[]> attributesToModifyStrongly = new Dictionary<string, object[]>(1, StringComparer.OrdinalIgnoreCase);
			attributesToModifyStrongly.Add("thumbnailPhoto", new object[] { photoBinary});

			string resultPath;
			result = AdsiHelper.ModifyObject(View.TargetObjectContext.DirectoryObject,
				attributesToModifyStrongly, null, out resultPath);

			View.DisplayResult(result);
			View.DisplayObject(resultPath);
		}

		public void EnableAccount()
		{
			Dictionary<string, object[]> attributesToModifyStrongly = new Dictionary<string, object[]>(1, StringComparer.OrdinalIgnoreCase);
			// Pairs new bits in the value dictionary with a mask in the clear map under the same
			// userAccountControl key, as ResetPassword does with newFlagState and flagsMask.
			attributesToModifyStrongly.Add("userAccountControl", new object[] {0});

			Dictionary<string, int> propertiesToClear = new Dictionary<string, int>(1, StringComparer.OrdinalIgnoreCase);
			propertiesToClear.Add("userAccountControl", (int) ADS_USER_FLAG_ENUM.ADS_UF_ACCOUNTDISABLE);

			string resultPath;
			OperationResult result = AdsiHelper.ModifyObject(View.TargetObjectContext.DirectoryObject,
				attributesToModifyStrongly, propertiesToClear, out resultPath);

			View.DisplayResult(result);
			View.DisplayObject(resultPath);
		}

		public void DisableAccount()
		{
			Dictionary<string, object[]> attributesToModifyStrongly = new Dictionary<string, object[]>(1, StringComparer.OrdinalIgnoreCase);
			// Same pair and same mask as EnableAccount; only the value differs.
			attributesToModifyStrongly.Add("userAccountControl", new object[] { 2 });

			Dictionary<string, int> propertiesToClear = new Dictionary<string, int>(1, StringComparer.OrdinalIgnoreCase);
			propertiesToClear.Add("userAccountControl", (int)ADS_USER_FLAG_ENUM.ADS_UF_ACCOUNTDISABLE);

			string resultPath;
			OperationResult result = AdsiHelper.ModifyObject(View.TargetObjectContext.DirectoryObject,
				attributesToModifyStrongly, propertiesToClear, out resultPath);

			View.DisplayResult(result);
			View.DisplayObject(resultPath);
		}

		public void UnlockAccount()
		{
			string resultPath;
			OperationResult result = AdsiHelper.UnlockAccount(View.TargetObjectContext.DirectoryObject, out resultPath);

			View.DisplayResult(result);
			View.DisplayObject(resultPath);
		}

		public void ChangePassword(string oldPassword, string newPassword)
		{
			if(oldPassword==null)
			{
				throw new ArgumentNullException("oldPassword");
			}

			if (newPassword == null)
			{
				throw new ArgumentNullException("newPassword");
			}

			string resultPath;
			OperationResult result = AdsiHelper.ChangeUserPassword(View.TargetObjectContext.DirectoryObject,
				oldPassword, newPassword, out resultPath);

			// The ticket is replaced only after a completed change to the signed-in user's own
			// password.
			if (result.ResultType == OperationResultType.Completed &&
				AdsiHelper.AreObjectsEqual(View.TargetObjectContext.DirectoryObject, View.ExecutionContext.CurrentUser.AdmObject))
			{
				ReplaceUserTicketWithNewPassword(newPassword);
			}

			View.DisplayResult(result);
			View.DisplayObject(resultPath);
		}

		public void DeletePhoto()
		{
			Dictionary<string, object[]> attributesToModifyStrongly = new Dictionary<string, object[]>(1, StringComparer.OrdinalIgnoreCase);
			// Unlike SavePhoto, the value for thumbnailPhoto is null rather than an array.
			attributesToModifyStrongly.Add("thumbnailPhoto", null);
			
			string resultPath;
			OperationResult result = AdsiHelper.ModifyObject(View.TargetObjectContext.DirectoryObject, 
				attributesToModifyStrongly, null, out resultPath);
			View.DisplayResult(result);
			View.DisplayObject(resultPath);
		}

		public void ResetPassword(string password, bool? mustChangePassword, bool? canNotChangePassword, bool? passwordNeverExpired)
		{
			if (password == null)
			{
				throw new ArgumentNullException("password");
			}
			Dictionary<string, object[]> attributesToModifyStrongly = new Dictionary<string, object[]>(StringComparer.OrdinalIgnoreCase);
			Dictionary<string, int> propertiesToClear = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);

			// The converted password is always sent; the flag entries below are optional.
			attributesToModifyStrongly.Add("unicodePwd", new object[] {AdsiConvert.ConvertPasswordToUnicodePwd(password)});

			int newFlagState = 0;
			int flagsMask = 0;

			// Only true acts here: false or null leaves pwdLastSet untouched. This branch also
			// puts ADS_UF_DONT_EXPIRE_PASSWD in the mask without setting it in newFlagState, so
			// that bit is sent as 0 unless passwordNeverExpired is true, which sets it again
			// below.
			if (mustChangePassword.HasValue && mustChangePassword.Value == true)
			{
				attributesToModifyStrongly.Add("pwdLastSet", new object[] { 0 });
				flagsMask |= (int)ADS_USER_FLAG_ENUM.ADS_UF_DONT_EXPIRE_PASSWD;
			}

			if(canNotChangePassword.HasValue)
			{
				attributesToModifyStrongly.Add("adm-CanNotChangePassword", new object[]{canNotChangePassword.Value});
			}

			// Examples: true gives newFlagState and flagsMask both equal to
			// ADS_UF_DONT_EXPIRE_PASSWD. False gives that mask with newFlagState 0. Null, with
			// mustChangePassword not true, leaves the mask at 0.
			if (passwordNeverExpired.HasValue)
			{
				if(passwordNeverExpired.Value)
				{
					newFlagState |= (int)ADS_USER_FLAG_ENUM.ADS_UF_DONT_EXPIRE_PASSWD;
				}
				flagsMask |= (int)ADS_USER_FLAG_ENUM.ADS_UF_DONT_EXPIRE_PASSWD;
			}

			// With a zero mask, no userAccountControl entry is sent at all.
			if(flagsMask != 0)
			{
				attributesToModifyStrongly.Add("userAccountControl", new object[]{newFlagState});
				propertiesToClear.Add("userAccountControl", flagsMask);
			}

			string resultPath;
			OperationResult result = AdsiHelper.ModifyObject(View.TargetObjectContext.DirectoryObject, 
				attributesToModifyStrongly, propertiesToClear, out resultPath);
			if(result.ResultType == OperationResultType.Completed &&
				AdsiHelper.AreObjectsEqual(View.TargetObjectContext.DirectoryObject, View.ExecutionContext.CurrentUser.AdmObject))
			{
				ReplaceUserTicketWithNewPassword(password);
			}

			View.DisplayResult(result);
			View.DisplayObject(resultPath);
		}

		/// <summary>
		/// Requests the snapshot properties DataBindView reads: the contact fields,
		/// userAccountControl and adm-CanNotChangePassword, on top of those the base header adds.
		/// </summary>
		public override void AddPropertiesToLoad(UniqueItemCollection<string> propertiesToLoad)
		{
			if (propertiesToLoad == null)
			{
				throw new ArgumentNullException("propertiesToLoad");
			}
			base.AddPropertiesToLoad(propertiesToLoad);
			propertiesToLoad.Add("displayName");
			propertiesToLoad.Add("mail");
			propertiesToLoad.Add("title");
			propertiesToLoad.Add("l");
			propertiesToLoad.Add("telephoneNumber");
			propertiesToLoad.Add("mobile");
			propertiesToLoad.Add("facsimileTelephoneNumber");
			propertiesToLoad.Add("userAccountControl");
			propertiesToLoad.Add("objectGuid");
			propertiesToLoad.Add("adm-CanNotChangePassword");
			propertiesToLoad.Add("pwdLastSet");
		}
		
		#region Private methods
		private void DataBindView()
		{
			IAdmPropertyList snapshot = View.TargetObjectContext.Snapshot.PropertyList;
			IAdmAllowedOperationsInfo dsObject = (IAdmAllowedOperationsInfo) View.TargetObjectContext.DirectoryObject;

			string[] allowedProperties = (string[]) dsObject.PropertiesAllowedToModify;
			// Sorted with the same comparer that the BinarySearch calls below use; BinarySearch
			// gives correct answers only on an array sorted that way.
			Array.Sort(allowedProperties, StringComparer.OrdinalIgnoreCase);

			ADS_USER_FLAG_ENUM userFlags = (ADS_USER_FLAG_ENUM) AdsiHelper.GetSinglePropertyValue<int>(
				snapshot, "userAccountControl");

			// removeReadOnly is true when thumbnailPhoto is in the modifiable list.
			bool removeReadOnly = Array.BinarySearch(allowedProperties, "thumbnailPhoto", StringComparer.OrdinalIgnoreCase) >= 0;
			int maxPhotoSize = GetMaxPhotoSize();

			bool accountDisabled = (userFlags & ADS_USER_FLAG_ENUM.ADS_UF_ACCOUNTDISABLE) == ADS_USER_FLAG_ENUM.ADS_UF_ACCOUNTDISABLE;

			DirectoryObjectInfoDalc dalc = new DirectoryObjectInfoDalc(View.ExecutionContext);
			// thumbnailPhoto is not requested in AddPropertiesToLoad here, so its presence is
			// checked on the directory object through DirectoryObjectInfoDalc.
			bool userHasPhoto = dalc.DoesAttributeExist(View.TargetObjectContext.DirectoryObject, "thumbnailPhoto");

			View.DataBindPhotoInfo(userHasPhoto, removeReadOnly, maxPhotoSize, accountDisabled);

			View.Email = AdsiHelper.GetSinglePropertyValue<string>(snapshot, "mail");
			View.Position = AdsiHelper.GetSinglePropertyValue<string>(snapshot, "title");
			View.City = AdsiHelper.GetSinglePropertyValue<string>(snapshot, "l");
			View.WorkPhone = AdsiHelper.GetSinglePropertyValue<string>(snapshot, "telephoneNumber");
			View.MobilePhone = AdsiHelper.GetSinglePropertyValue<string>(snapshot, "mobile");
			View.Fax = AdsiHelper.GetSinglePropertyValue<string>(snapshot, "facsimileTelephoneNumber");

			// Account buttons are considered only when the view shows the account panel, and the
			// cast to IAdmUser happens only inside this branch.
			if (View.AccountActionsPanelVisible)
			{
				IAdmUser dsUser = (IAdmUser) View.TargetObjectContext.DirectoryObject;

				// userAccountControlReadOnly is true when userAccountControl is modifiable. A
				// disabled account then gets Enable and an enabled one gets Disable; if the
				// attribute is not modifiable, neither button appears.
				bool userAccountControlReadOnly = Array.BinarySearch(allowedProperties, "userAccountControl", StringComparer.OrdinalIgnoreCase) >= 0;

				if (accountDisabled)
				{
					if (userAccountControlReadOnly)
					{
						View.DisplayEnableAccountButton();
					}
				}
				else
				{
					if (userAccountControlReadOnly)
					{
						View.DisplayDisableAccountButton();
					}
				}

				// Unlock needs both a locked account and a modifiable lockoutTime.
				if (dsUser.IsAccountLocked && Array.BinarySearch(allowedProperties, "lockoutTime", StringComparer.OrdinalIgnoreCase) >= 0)
				{
					View.DisplayUnlockAccountButton();
				}

				string[] grantedAccessRights = (string[]) dsObject.GrantedExtendedRights;

				// The reset right takes priority. When it is granted, the change-password button
				// is never offered, even for the user's own object.
				if (AdsiHelper.IsExtendedRightGranted(grantedAccessRights, ExtendedRights.UserForceChangePassword))
				{
					View.DisplayResetPasswordButton(
						AdsiHelper.GetUserMustChangePasswordFlag(snapshot),
						AdsiHelper.GetSinglePropertyValue<bool>(snapshot, "adm-CanNotChangePassword"),
						(userFlags & ADS_USER_FLAG_ENUM.ADS_UF_DONT_EXPIRE_PASSWD) != 0);

				    // All three flag checkboxes share one answer: true only if userAccountControl,
				    // pwdLastSet and adm-CanNotChangePassword are all modifiable.
				    bool propertyValuesCanBeModified = userAccountControlReadOnly &&
				                    (Array.BinarySearch(allowedProperties, "pwdLastSet", StringComparer.OrdinalIgnoreCase) >= 0) &&
				                    (Array.BinarySearch(allowedProperties, "adm-CanNotChangePassword", StringComparer.OrdinalIgnoreCase) >= 0);

				    View.CanChangeUserMustChangePasswordFlag = propertyValuesCanBeModified;
				    View.CanChangeUserCanNotChangePasswordFlag = propertyValuesCanBeModified;
				    View.CanChangePasswordNeverExpireFlag = propertyValuesCanBeModified;
				}
				else if (AdsiHelper.AreObjectsEqual(View.TargetObjectContext.DirectoryObject, View.ExecutionContext.CurrentUser.AdmObject)
					&& (!AdsiHelper.GetSinglePropertyValue<bool>((IADs) View.TargetObjectContext.DirectoryObject, "adm-CanNotChangePassword"))
					&& (AdsiHelper.IsExtendedRightGranted(grantedAccessRights, ExtendedRights.UserChangePassword)))
				{
					View.DisplayChangePasswordButton();
				}
			}
		}

		private void ReplaceUserTicketWithNewPassword(string newPassword)
		{
			UserInfo user = View.ExecutionContext.CurrentUser;

			// Windows-authenticated sessions return here without building a new ticket.
			if (user.Identity.AuthenticationType == AuthenticationType.Windows)
			{
				return;
			}
			
			// The new ticket is built from the user principal name in the current credential and
			// the new password, then stored through the view.
			FormsAuthenticationTicket ticket = AuthenticationUtils.CreateTicket(
				NetworkCredentialHelper.ExtractUserPrincipalName(View.ExecutionContext.CurrentUser.Identity.Credential),
				newPassword);

			View.SaveTicket(ticket);
		}

		private int GetMaxPhotoSize()
		{
			IAdmProperty thumbnailPhotoProperty = AdsiSchemaHelper.GetPropertyByName(
				View.ExecutionContext.NearestService.Schema,
				"thumbnailPhoto");

			// SavePhoto uses this value as a byte limit, and DataBindView passes it to the view.
			return ((IADsProperty) thumbnailPhotoProperty).MaxRange;
		}

		#endregion
	}
}
