using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Resources;
using System;

namespace Daldalio.Adaxes.CommandPipeline.Actions.DisplayData
{
	/// <summary>
	/// Formatter for set properties actions that enable or disable a user account.
	/// </summary>
	class SetPropertiesActionEnableAccountFormatter : SetPropertiesActionFormatter
	{
		/// <summary>
		/// Accepts only an action whose sole change is userAccountControl and whose effective
		/// changed-flag set is exactly the disable bit, so one enable or disable message can
		/// describe it.
		/// </summary>
		public override bool CanFormat(SetPropertiesAction action, IAdmObject obj)
		{
			if (action.AdmPropertyList.PropertyCount != 1 ||
				!action.AdmPropertyList.ContainsEntry("userAccountControl"))
			{
				return false;
			}

			// Starts with no flags, so a clear or remove operation, or a value that cannot be
			// extracted, never matches the disable bit and is rejected.
			var accountFlags = new UserAccountControlFlags(default(ADS_USER_FLAG_ENUM));

			IADsPropertyEntry entry = action.AdmPropertyList.GetEntryWithoutCloning("userAccountControl");

			int uac;

			if ((entry.ControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE ||
				entry.ControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_APPEND) &&
				AdsPropertyEntry.TryExtractValue(entry, out uac))
			{
				var uacFromModification = (ADS_USER_FLAG_ENUM)uac;
				// An explicit mask lists the flags the caller meant to change and takes precedence
				// over any comparison with the current value.
				if (action.AdmPropertyList.ContainsMask("userAccountControl"))
				{
					accountFlags = new UserAccountControlFlags(
						(ADS_USER_FLAG_ENUM)action.AdmPropertyList.GetPropertyItemMask("userAccountControl"));
				}
				else
				{
					ADS_USER_FLAG_ENUM oldUac;
					if (obj != null)
					{
						// XOR of old and new values yields the flags that actually change; for
						// example old 0x200 and new 0x202 give 0x2, the disable bit alone.
						oldUac = (ADS_USER_FLAG_ENUM)AdsiHelper.GetAttributeValue<int>(
							obj, "userAccountControl", 0, false);
					}
					else
					{
						// With no target object, the complement of the new value makes the XOR all
						// ones, so the check fails unless a mask was supplied.
						oldUac = ~uacFromModification;
					}
					accountFlags = new UserAccountControlFlags(oldUac ^ uacFromModification);
				}
			}

			return accountFlags.Flags == (int)ADS_USER_FLAG_ENUM.ADS_UF_ACCOUNTDISABLE;
		}

		public override void BuildDisplayData(SetPropertiesAction action, BuildDisplayDataContext context)
		{
			IADsPropertyEntry propertyEntry =
				action.AdmPropertyList.GetEntryWithoutCloning("userAccountControl");

			int uac;
			// The return value is ignored; CanFormat has already required an extractable update or
			// append value.
			AdsPropertyEntry.TryExtractValue(propertyEntry, out uac);
			var isAccountDisabled = (uac & (int)ADS_USER_FLAG_ENUM.ADS_UF_ACCOUNTDISABLE) != 0;

			// If context.ObjTypeFormat is set, the operation message should be:
			// 1. "Account disable of <ObjectType>".
			// 2. "Account enable of <ObjectType>".
			// Otherwise, the message should be:
			// 3. "Account disable of <Object display name>".
			// 4. "Account enable of <Object display name>".
			// 5. "Disable own account".
			// 6. "Enable own account".

			string message;
			if (!context.ObjTypeFormat)
			{
				// Not object type format, in cases 3-6:
				if (context.IsTargetObjectOwnAccount)
				{
					// Case 5 or 6:
					message = isAccountDisabled
							  ? ActionNameTemplates.DisableOwnAccountCapitalized
							  : ActionNameTemplates.EnableOwnAccountCapitalized;
				}
				else
				{
					// Case 3 or 4:
					var messageTemplate = isAccountDisabled
											  ? ActionNameTemplates.UserAccountDisableOfPresentSpecificCapitalized
											  : ActionNameTemplates.UserAccountEnableOfPresentSpecificCapitalized;
					// The template takes one argument, the target's display name.
					message = String.Format(
						System.Globalization.CultureInfo.CurrentCulture,
						messageTemplate,
						context.GetTargetObjectDisplayName());
				}
			}
			else
			{
				// Object type format, case 1 or 2:
				message = isAccountDisabled
							  ? ActionNameTemplates.UserAccountDisablePresentSpecificCapitalized
							  : ActionNameTemplates.UserAccountEnablePresentSpecificCapitalized;
			}

			context.ResultBuilder.SetPrimaryItem(message);
		}

		/// <summary>
		/// The enable or disable message already says everything, so no extra detail is appended.
		/// </summary>
		public override bool CanOperationNameContainAdditionalData()
		{
			return false;
		}
	}
}
