/*
 * Recognizes a property-setting action that only clears the account lockout and renders it as an
 * unlock operation. CanFormat demands that lockoutTime is the single property and that
 * IsAccountBeingUnlocked accepts its entry; BuildDisplayData then picks one of three fixed
 * phrases.
 */
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Interop.Adsi.DataTypes;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils.DisplayData;
using System.Globalization;

namespace Daldalio.Adaxes.CommandPipeline.Actions.DisplayData
{
	/// <summary>
	/// Formats SetProperties("lockoutTime") as Unlock Account.
	/// </summary>
	internal class SetPropertiesActionUnlockAccountFormatter : SetPropertiesActionFormatter
	{
		// <inheritdoc/>
		public override bool CanFormat(SetPropertiesAction action, IAdmObject obj)
		{
			// Any extra property, such as lockoutTime together with description, makes the action
			// more than an unlock, so it is rejected.
			if (action.AdmPropertyList.PropertyCount != 1 || !action.AdmPropertyList.ContainsEntry("lockoutTime"))
			{
				return false;
			}

			var lockoutTimeEntry = action.AdmPropertyList.GetEntryWithoutCloning("lockoutTime");

			if (lockoutTimeEntry == null || !IsAccountBeingUnlocked(lockoutTimeEntry))
			{
				return false;
			}

			return true;
		}


		// <inheritdoc/>
		public override void BuildDisplayData(SetPropertiesAction action, BuildDisplayDataContext context)
		{
			string unlockAccountActionName;

			// Without object-type format the phrase says own account or names the target; with it,
			// a generic unlock phrase is used.
			if (!context.ObjTypeFormat)
			{
				if (context.IsTargetObjectOwnAccount)
				{
					// "Unlock own account"
					unlockAccountActionName = ActionNameTemplates.UnlockOwnAccountCapitalized;
				}
				else
				{
					// "Unlock account of user 1".
					unlockAccountActionName = string.Format(CultureInfo.CurrentCulture, ActionNameTemplates.UnlockAccountOfPresentSpecificCapitalized, context.GetTargetObjectDisplayName());
				}
			}
			else
			{
				// "Unlock account".
				unlockAccountActionName = ActionNameTemplates.UnlockAccountPresentSpecificCapitalized;
			}

			context.ResultBuilder.SetPrimaryItem(
				xml: unlockAccountActionName
			);
		}


		// <inheritdoc/>
		public override bool CanOperationNameContainAdditionalData()
		{
			return false;
		}


		/// <summary>
		/// Only an update operation whose value reads as a large integer qualifies, and that value
		/// must be unspecified; a clear operation or an unreadable value returns false.
		/// </summary>
		private static bool IsAccountBeingUnlocked(IADsPropertyEntry entry)
		{
			// lockoutTime equals 0
			if (entry.ControlCode != ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE || !AdsPropertyEntry.TryExtractValue(entry, out IADsLargeInteger lockoutTimeValue))
			{
				return false;
			}

			return AdsLargeInteger.IsUnspecified(lockoutTimeValue);
		}
	}
}
