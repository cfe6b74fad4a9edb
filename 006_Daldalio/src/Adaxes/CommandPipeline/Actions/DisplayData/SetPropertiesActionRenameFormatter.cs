/*
 * Recognises a set-properties action as a rename and describes it. CanFormat accepts an action
 * only when every entry is either the name entry (the "name" attribute, or else the target's RDN
 * attribute) or one of the fixed accompanying properties, and the name entry is an update with a
 * single extractable value. BuildDisplayData picks the same name entry the same way. It puts each
 * accompanying property into a detail group, then sets a rename message as the primary item.
 */
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Directory.Schema;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Models.DisplayData;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils.DisplayData;
using System;

namespace Daldalio.Adaxes.CommandPipeline.Actions.DisplayData
{
	/// <summary>
	/// Formatter for set properties actions that are rename operations for objects.
	/// </summary>
	class SetPropertiesActionRenameFormatter : SetPropertiesActionFormatter
	{
		#region Private fields

		/// <summary>
		/// Properties allowed to change together with the name; each present one is counted by
		/// CanFormat and shown as a detail item by BuildDisplayData.
		/// </summary>
		private readonly string[] defaultRenameProperties =
			{
				"displayName", 
				"givenName", 
				"sn", 
				"userPrincipalName",
				"sAMAccountName",
			};

		#endregion

		#region SetPropertiesActionFormatter methods

		public override bool CanFormat(SetPropertiesAction action, IAdmObject obj)
		{
			// Null when the object is null or has no object class, so only "name" can then serve
			// as the name entry.
			string rdnType = GetRdnType(obj);
			
			IADsPropertyEntry nameEntry = null;

			// Counts the entries this formatter recognises, to be compared with the total entry
			// count below.
			int entryCount = 0;
			if (action.AdmPropertyList.ContainsEntry("name"))
			{
				nameEntry = action.AdmPropertyList.GetEntryWithoutCloning("name");
				entryCount++;
			}

			if (rdnType != null && action.AdmPropertyList.ContainsEntry(rdnType))
			{
				// "name" takes priority; the RDN attribute is only counted, not used, when both
				// are present.
				if (nameEntry == null)
				{
					nameEntry = action.AdmPropertyList.GetEntryWithoutCloning(rdnType);
				}
				entryCount++;
			}

			if (nameEntry == null)
			{
				// The action does not contain any name-related attributes.
				return false;
			}

			foreach (string property in defaultRenameProperties)
			{
				if (action.AdmPropertyList.ContainsEntry(property))
				{
					// Entry for this object type.
					entryCount++;
				}
			}

			string nameValue;
			// Any unrecognised entry makes the counts differ. For example, "name" plus "cn" (the
			// RDN) plus "sn" gives 3 for a 3-entry list, but adding "mail" gives 3 against 4 and
			// the action is rejected.
			if (entryCount != action.AdmPropertyList.PropertyCount ||
				nameEntry.ControlCode != ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE ||
				!AdsPropertyEntry.TryExtractValue(nameEntry, out nameValue))
			{
				return false;
			}

			return true;
		}

		public override void BuildDisplayData(SetPropertiesAction action, BuildDisplayDataContext context)
		{
			// The name entry must be chosen exactly as in CanFormat, which already guaranteed it
			// exists and holds a value.
			string rdnType = GetRdnType(context.TargetObject);

			IADsPropertyEntry nameEntry = null;
			if (action.AdmPropertyList.ContainsEntry("name"))
			{
				nameEntry = action.AdmPropertyList.GetEntryWithoutCloning("name");
			}
			if (rdnType != null && action.AdmPropertyList.ContainsEntry(rdnType) && nameEntry == null)
			{
				nameEntry = action.AdmPropertyList.GetEntryWithoutCloning(rdnType);
			}

			//Create Detail Item Group
			OperationItemGroupBuilder propertiesGroupBuilder = context.ResultBuilder.CreateItemGroup();

			foreach (string property in defaultRenameProperties)
			{
				if (action.AdmPropertyList.ContainsEntry(property))
				{
					OperationItemDto item = CreateItemFromEntry(action.AdmPropertyList.GetEntryWithoutCloning(property),
						context);

					if (item != null)
					{
						propertiesGroupBuilder.AddItem(item);
					}
				}
			}

			// An empty group is not added, so IsDetailItemsSpecified below reflects only items
			// actually built.
			if (!propertiesGroupBuilder.IsEmpty())
			{
				context.ResultBuilder.AddDetailItemGroup(propertiesGroupBuilder.GetResult());
			}

			//Create Primary Item

			string nameValue;
			AdsPropertyEntry.TryExtractValue(nameEntry, out nameValue);

			var xml = String.Format(
				System.Globalization.CultureInfo.CurrentCulture,
				ActionDescriptionHelper.GetRenameTemplate(true, true),
				context.GetTargetObjectDisplayName(),
				context.Formatter.EnclosePropertyValue(nameValue));

			OperationItemDto primaryItem;

			// In single-line output the trailing ", " lets the detail items follow the rename text
			// on the same line.
			if (context.SingleLineFormat && context.ResultBuilder.IsDetailItemsSpecified == true)
			{
				primaryItem = CreateItem(
					String.Format(System.Globalization.CultureInfo.CurrentCulture, "{0}, ", xml),
					nameEntry != null ? nameEntry.Name : null,
					nameValue,
					context);
			}
			else
			{
				primaryItem = CreateItem(
					String.Format(System.Globalization.CultureInfo.CurrentCulture, "{0}", xml),
					nameEntry != null ? nameEntry.Name : null,
					nameValue,
					context);
			}
					
			context.ResultBuilder.SetPrimaryItem(primaryItem);
		}

		public override bool CanOperationNameContainAdditionalData()
		{
			return false;
		}
		#endregion

		#region Private methods
		
		/// <summary>
		/// Returns name of RDN attribute for a given <paramref name="obj">object</paramref>.
		/// </summary>
		/// <param name="obj">Adaxes directory object.</param>
		/// <returns>Name of RDN attribute, or null if <paramref name="obj">object</paramref> does not expose AdmObjectClass--&gt;Schema--&gt;RDN.</returns>
		private static string GetRdnType(IAdmObject obj)
		{
			if (obj == null)
			{
				return null;
			}

			ObjectClass objectClass = AdsiHelper.GetObjectClass(obj, true);
			if (objectClass == null)
			{
				return null;
			}

			// The RDN attribute's item name is compared directly with entry names in the property
			// list, such as "cn".
			return objectClass.RdnAttribute.ItemName;
		}

		/// <summary>
		/// Creates an operation item based on the given property entry.
		/// </summary>
		/// <param name="entry">Property entry to build item from.</param>
		/// <param name="context">The build display context.</param>
		/// <returns>Operation item just created.</returns>
		private static OperationItemDto CreateItemFromEntry(IADsPropertyEntry entry, BuildDisplayDataContext context)
		{
			object[] values = AdsPropertyEntry.ExtractRawValues<object>(entry);
			string propertyDisplayName = context.DisplayDataHelper.GetPropertyDisplayName(entry.Name, context.TargetObjectType);

			string xml = String.Empty;

			// Only clear and update produce text; any other control code leaves xml empty, and the
			// entry is skipped.
			switch (entry.ControlCode)
			{
				case ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_CLEAR:
					xml = String.Format(System.Globalization.CultureInfo.CurrentCulture,
						ActionNameTemplates.ClearPropertyPresentSpecific,
						propertyDisplayName);
					break;

				case ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE:
					string newValue = context.DisplayDataHelper.GetDisplayPropertyValues(
						entry.Name,
						GetSyntaxDetector(entry.Name),
						values,
						ObjectDisplayNameOptions.EncloseAsPropertyValue);
					// Returning null drops the item instead of showing a set operation with no
					// value.
					if (String.IsNullOrEmpty(newValue))
					{
						return null;
					}

					xml = String.Format(System.Globalization.CultureInfo.CurrentCulture,
						ActionNameTemplates.SetPropertyPresentSpecific,
						propertyDisplayName,
						newValue);
					break;
			}

			if (String.IsNullOrEmpty(xml))
			{
				return null;
			}

			var item = new OperationItemDto{ Xml = xml };
			// The raw values are attached as item data only when the context asks for it; the text
			// is built either way.
			if (context.ItemDataShouldBeAdded)
			{
				item.Data = new OperationItemDataDto
				{
					Property = entry.Name,
					Value = context.DisplayDataHelper.ConvertValuesToDto(entry.Name, 
						GetSyntaxDetector(entry.Name), values),
				};
			}
			return item;
		}
		#endregion
	}
}
