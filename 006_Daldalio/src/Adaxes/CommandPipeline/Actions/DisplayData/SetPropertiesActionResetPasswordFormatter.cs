/*
 * Recognizes a property-setting action that amounts to a password reset and renders it as one
 * readable operation. CanFormat accepts the action only when unicodePwd is present and every other
 * property is userAccountControl masked to the never-expires bit, adm-CanNotChangePassword,
 * pwdLastSet (unspecified or both halves -1) or lockoutTime (unspecified). BuildDisplayData reads
 * the same properties into optional values, collects them in one detail group, and picks a primary
 * reset phrase from the target and format.
 */
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Directory.Schema;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Interop.Adsi.DataTypes;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.DisplayData;
using System;
using System.Globalization;

namespace Daldalio.Adaxes.CommandPipeline.Actions.DisplayData
{
	/// <summary>
	/// Formats SetProperties("unicodePwd", "userAccountControl", "adm-CanNotChangePassword") as Reset Password.
	/// </summary>
	internal class SetPropertiesActionResetPasswordFormatter : SetPropertiesActionFormatter
	{
		// The "must change password at next logon" flag.
		private const ADS_USER_FLAG_ENUM MustChangePasswordFlag = (ADS_USER_FLAG_ENUM)int.MinValue;


		// <inheritdoc/>
		public override bool CanFormat(SetPropertiesAction action, IAdmObject obj)
		{
			if (!action.AdmPropertyList.ContainsEntry("unicodePwd"))
			{
				return false;
			}

			// Counts the properties this formatter understands, starting at one for unicodePwd,
			// and is compared with PropertyCount at the end; for unicodePwd, userAccountControl
			// and description it reaches 2 against 3, so the action is rejected.
			int numberOfProcessedProperties = 1;

			if (action.AdmPropertyList.ContainsEntry("userAccountControl"))
			{
				// Only a masked userAccountControl change is accepted, because the mask below
				// decides which bits the action touches.
				if (!action.AdmPropertyList.ContainsMask("userAccountControl"))
				{
					return false;
				}

				int uacMask = action.AdmPropertyList.GetPropertyItemMask("userAccountControl");
				// Every bit except password-never-expires counts as unsupported: a mask holding
				// only that bit gives zero after the AND, while one that also holds the disable
				// bit leaves a non-zero result.
				int unsupportedFlags = ~((int)ADS_USER_FLAG_ENUM.ADS_UF_DONT_EXPIRE_PASSWD);

				if ((uacMask & unsupportedFlags) != 0)
				{
					return false;
				}

				++numberOfProcessedProperties;
			}

			if (action.AdmPropertyList.ContainsEntry("adm-CanNotChangePassword"))
			{
				++numberOfProcessedProperties;
			}

			if (action.AdmPropertyList.ContainsEntry("pwdLastSet"))
			{
				// pwdLastSet passes only when unspecified or when both 32-bit halves equal -1; any
				// other value rejects the action.
				IADsLargeInteger pwdLastSetValue = AdsiHelper.GetAttributeValue(action.AdmPropertyList, "pwdLastSet", new AdsLargeInteger());

				if (!AdsLargeInteger.IsUnspecified(pwdLastSetValue))
				{
					if (pwdLastSetValue.HighPart != -1 || pwdLastSetValue.LowPart != -1)
					{
						return false;
					}
				}

				++numberOfProcessedProperties;
			}

			if (action.AdmPropertyList.ContainsEntry("lockoutTime"))
			{
				var lockoutTimeValue = AdsiHelper.GetAttributeValue(action.AdmPropertyList, "lockoutTime", new AdsLargeInteger());

				if (!AdsLargeInteger.IsUnspecified(lockoutTimeValue))
				{
					return false;
				}

				++numberOfProcessedProperties;
			}

			if (action.AdmPropertyList.PropertyCount != numberOfProcessedProperties)
			{
				return false;
			}

			return true;
		}


		// <inheritdoc/>
		public override void BuildDisplayData(SetPropertiesAction action, BuildDisplayDataContext context)
		{
			// Set from the password-never-expires bit of the written userAccountControl and shown
			// as the PasswordNeverExpired item; null when the property is absent, so no item
			// appears.
			bool? canNotChangePassword = null;

			if (action.AdmPropertyList.ContainsEntry("userAccountControl"))
			{
				var uac = (ADS_USER_FLAG_ENUM)AdsiHelper.GetAttributeValue(action.AdmPropertyList, "userAccountControl", 0);
				canNotChangePassword = ((uac & ADS_USER_FLAG_ENUM.ADS_UF_DONT_EXPIRE_PASSWD) != 0);
			}

			bool? canChangePassword = null;

			if (action.AdmPropertyList.ContainsEntry("adm-CanNotChangePassword"))
			{
				// The adm-CanNotChangePassword boolean is shown through an item carrying the
				// PASSWD_CANT_CHANGE flag.
				canChangePassword = AdsiHelper.GetAttributeValue(action.AdmPropertyList, "adm-CanNotChangePassword", false);
			}

			bool? mustChangePassword = null;

			// Mirrors CanFormat: unspecified gives true, both halves -1 gives false, and any other
			// value leaves null with no item.
			if (action.AdmPropertyList.ContainsEntry("pwdLastSet"))
			{
				IADsLargeInteger pwdLastSetValue = AdsiHelper.GetAttributeValue(action.AdmPropertyList, "pwdLastSet", new AdsLargeInteger());
				
				if (AdsLargeInteger.IsUnspecified(pwdLastSetValue))
				{
					mustChangePassword = true;
				}
				else if (pwdLastSetValue.HighPart == -1 && pwdLastSetValue.LowPart == -1)
				{
					mustChangePassword = false;
				}
			}
			
			bool unlockAccount = false;

			if (action.AdmPropertyList.ContainsEntry("lockoutTime"))
			{
				var lockoutTimeValue = AdsiHelper.GetAttributeValue(action.AdmPropertyList, "lockoutTime", new AdsLargeInteger());

				if (AdsLargeInteger.IsUnspecified(lockoutTimeValue))
				{
					unlockAccount = true;
				}
			}

			// Created by the first item that needs it, so a bare password change adds no group;
			// the blocks below fix the item order as must change, cannot change, never expires,
			// unlock.
			OperationItemGroupBuilder resetPasswordDetailsGroup = null;

			if (mustChangePassword != null)
			{
				resetPasswordDetailsGroup = context.ResultBuilder.CreateItemGroup();
				AddSetUserAccountControlFlagItem(resetPasswordDetailsGroup, AccountOptionsStrings.MustChangePassword, mustChangePassword.Value, MustChangePasswordFlag, context);
			}
			
			if (canChangePassword != null)
			{
				if (resetPasswordDetailsGroup == null)
				{
					resetPasswordDetailsGroup = context.ResultBuilder.CreateItemGroup();
				}
				
				AddSetUserAccountControlFlagItem(resetPasswordDetailsGroup, AccountOptionsStrings.UserCanNotChangePassword, canChangePassword.Value, ADS_USER_FLAG_ENUM.ADS_UF_PASSWD_CANT_CHANGE, context);
			}
			
			if (canNotChangePassword != null)
			{
				if (resetPasswordDetailsGroup == null)
				{
					resetPasswordDetailsGroup = context.ResultBuilder.CreateItemGroup();
				}

				AddSetUserAccountControlFlagItem(resetPasswordDetailsGroup, AccountOptionsStrings.PasswordNeverExpired, canNotChangePassword.Value, ADS_USER_FLAG_ENUM.ADS_UF_DONT_EXPIRE_PASSWD, context);
			}

			if (unlockAccount)
			{
				if (resetPasswordDetailsGroup == null)
				{
					resetPasswordDetailsGroup = context.ResultBuilder.CreateItemGroup();
				}

				resetPasswordDetailsGroup.AddItem(ActionNameTemplates.UnlockAccountPresentSpecific);
			}
			
			if (resetPasswordDetailsGroup != null && !resetPasswordDetailsGroup.IsEmpty())
			{
				resetPasswordDetailsGroup.AddToParent();
			}

			string resetPassword;
			
			// Without object-type format the phrase says own password or names the target; with
			// it, users get a fixed phrase and other types get their display name inserted.
			if (!context.ObjTypeFormat)
			{
				if (context.IsTargetObjectOwnAccount)
				{
					// "Set own password".
					resetPassword = ActionNameTemplates.SetOwnPasswordCapitalized;
				}
				else
				{
					// "Set password of user 1".
					resetPassword = string.Format(CultureInfo.CurrentCulture, ActionNameTemplates.SetPasswordPresentSpecificCapitalized, context.GetTargetObjectDisplayName());
				}
			}
			else
			{
				if (context.IsTargetObjectOfType("user"))
				{
					// "Reset the user password".
					resetPassword = ActionNameTemplates.ResetTheUserPasswordCapitalized;
				}
				else
				{
					// "Reset password of computer 1".
					resetPassword = string.Format(CultureInfo.CurrentCulture, ActionNameTemplates.ResetPasswordCapitalizedTemplate, context.GetTargetObjectDisplayName());
				}
			}

			// In single-line format a trailing comma and space let the detail items read as a
			// continuation of the primary phrase.
			if (context.SingleLineFormat && context.ResultBuilder.IsDetailItemsSpecified)
			{
				resetPassword = String.Format(CultureInfo.CurrentCulture, "{0}, ", resetPassword);
			}

			// "Reset password of user 1, "
			context.ResultBuilder.SetPrimaryItem(
				xml: resetPassword
			);
		}


		// <inheritdoc/>
		public override bool CanOperationNameContainAdditionalData()
		{
			return false;
		}


	    /// <summary>
	    /// Adds one detail line setting the display name to a localized yes/no value; when item
	    /// data is requested it also attaches a userAccountControl change with the flag as mask and
	    /// the flag or 0 as value, e.g. true with PASSWD_CANT_CHANGE gives value and mask both
	    /// equal to that flag.
	    /// </summary>
	    private static void AddSetUserAccountControlFlagItem(OperationItemGroupBuilder instance, string displayName, bool value, ADS_USER_FLAG_ENUM flag, BuildDisplayDataContext context)
	    {
	        string strValue = Syntax.Boolean.ToDisplayString(value, LocalizationContext.Current);
	        var itemData = context.ItemDataShouldBeAdded
				? new Models.DisplayData.OperationItemDataDto
				{
					Property = "userAccountControl",
					Value = [
						new Models.Directory.DirectoryValueDto
						{
							Type = Models.DirectoryValueType.Integer,
							Value = value ? (int)flag : 0
						}
					],
					Mask = (int)flag
				}
				: null;

			instance.AddItem(
				xml: string.Format(
					CultureInfo.CurrentCulture,
					ActionNameTemplates.SetPropertyPresentSpecific,
					context.Formatter.EnclosePropertyName(displayName),
					context.Formatter.EnclosePropertyValue(strValue)
				),
				data: itemData
			);
	    }
	}
}
