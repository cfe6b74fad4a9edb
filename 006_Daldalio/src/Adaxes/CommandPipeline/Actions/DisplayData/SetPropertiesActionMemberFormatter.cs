using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Models.DisplayData;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Daldalio.Adaxes.CommandPipeline.Actions.DisplayData
{
	/// <summary>
	/// Formatter for set properties actions that add/remove members to/from a group.
	/// </summary>
	class SetPropertiesActionMemberFormatter : SetPropertiesActionFormatter
	{
		#region SetPropertiesActionFormatter

		public override bool CanFormat(SetPropertiesAction action, IAdmObject obj)
		{
			// Handles only actions that change nothing but member.
			if (action.AdmPropertyList.PropertyCount != 1 || !action.AdmPropertyList.ContainsEntry("member"))
			{
				return false;
			}

			IADsPropertyEntry memberEntry = action.AdmPropertyList.GetEntryWithoutCloning("member");

			// We don't format "clear members" and "replace members" actions.
			if (memberEntry.ControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_CLEAR
				|| memberEntry.ControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE)
			{
				return false;
			}

			return true;
		}

		public override void BuildDisplayData(SetPropertiesAction action, BuildDisplayDataContext context)
		{
			IADsPropertyEntry entry = action.AdmPropertyList.GetEntryWithoutCloning("member");

			context.ResultBuilder.SetPrimaryItem(FormatSingleModification(entry, context));
			
			if(context.RelatedObjectShouldBeAdded)
			{
				// Related objects are built from the raw values, not the DNs resolved for the
				// message text.
				string[] stringValues = AdsPropertyEntry.ExtractRawValues<string>(entry);
				IList<DirectoryObjectKey> resultValues = new List<DirectoryObjectKey>(stringValues.Length);

				foreach (string rawValue in stringValues)
					try
					{
						// A value that cannot be parsed as a path is skipped rather than failing
						// the whole display build.
						var value = new AdsPath((string)null, rawValue);
						resultValues.Add(DirectoryObjectKey.Create(value));
					}
					catch (FormatException)
					{ // Some strange string, we don't care. 
					}

				if (resultValues.Count > 0)
				{
					context.ResultBuilder.AddRelatedObjects(resultValues.ToArray(), RelatedObjectType.Member);
				}
			}
		}

		public override bool CanOperationNameContainAdditionalData()
		{
			return false;
		}

		#endregion

		#region Private methods

		/// <summary>
		/// Format the list of members to a set of member added or removed messages.
		/// </summary>
		/// <param name="entry">Property entry for member.</param>
		/// <param name="context">The object that should be used for building display data of the action.</param>
		/// <returns>Human readable message.</returns>
		private static string FormatSingleModification(IADsPropertyEntry entry, BuildDisplayDataContext context)
		{
			// Values are normalized to full DNs before being turned into display names.
			entry = EnsureEntryValuesAreDNs(entry);

			string targetName = context.GetTargetObjectDisplayName();
			ObjectDisplayNameOptions options =
				ObjectDisplayNameOptions.EncloseAsPropertyValue | ObjectDisplayNameOptions.OwnAccount;

			// Member types are named only when the message names the target object and not just
			// its type.
			if (context.ObjTypeFormat == false)
			{
				options |= ObjectDisplayNameOptions.IncludeObjectType;
			}

			object[] memberValues = AdsPropertyEntry.ExtractRawValues<object>(entry);

			ADM_CHANGEGROUPMEMBERSHIPACTION_ENUM operation = GetActionType(entry);
			string memberValuesString = context.DisplayDataHelper.GetDisplayPropertyValues(
					"member",
					GetSyntaxDetector("member"),
					memberValues,
					options);
			string actionDescriptionTemplate = ActionDescriptionHelper.GetChangeGroupMembershipTemplate(operation, true);

			// An empty member list still gives a readable message, shown as a placeholder value.
			if (String.IsNullOrEmpty(memberValuesString))
			{
				memberValuesString = context.Formatter.EnclosePropertyValue(Resources.Strings.NotAvailable);
			}

			// The template takes the members first and the target group second.
			return String.Format(System.Globalization.CultureInfo.CurrentCulture, actionDescriptionTemplate, memberValuesString, targetName);
		}

		/// <summary>
		/// Converts property entry value to enumeration member of ADM_CHANGEGROUPMEMBERSHIPACTION_ENUM type.
		/// </summary>
		/// <param name="entry">Property entry for member.</param>
		/// <returns>Action type.</returns>
		private static ADM_CHANGEGROUPMEMBERSHIPACTION_ENUM GetActionType(IADsPropertyEntry entry)
		{
			// UPDATE is mapped to add, even though CanFormat rejects UPDATE for this formatter.
			if (entry.ControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_APPEND ||
				entry.ControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE)
			{
				return ADM_CHANGEGROUPMEMBERSHIPACTION_ENUM.ADM_CHANGEGROUPMEMBERSHIPACTION_ADD;
			}
			else
			{
				return ADM_CHANGEGROUPMEMBERSHIPACTION_ENUM.ADM_CHANGEGROUPMEMBERSHIPACTION_REMOVE;
			}
		}
		#endregion
	}
}
