using System;
using System.Collections.Generic;

using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Adsi.Search;

namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi
{
	/// <summary>
	/// Holds the O365 stamping properties of an Adaxes object.
	/// These properties are unique to each Adaxes object, so an O365StampingProperties instance
	/// should be constructed once per object (user, contact, etc).
	/// </summary>
	internal class O365StampingProperties
	{
		/// <summary>
		/// These are the only attributes that Load reads and Save writes. Adding a stamped property
		/// means updating this list, both Load methods and Save.
		/// </summary>
		public static readonly string[] RequiredProperties = new string[] {
			"adm-O365ExchangeObjectId",
			"adm-O365ExchangeRecipientType",
			"adm-O365ExchangeRecipientTypeDetails",
			"adm-O365LastKnownAssociatedTenantId"
		};

		private Guid? exchangeObjectId;
		private bool exchangeObjectIdModified;

		private O365RecipientType? recipientType;
		private bool recipientTypeModified;

		private O365RecipientTypeDetails? recipientTypeDetails;
		private bool recipientTypeDetailsModified;

		private Guid? lastKnownAssociatedTenantId;
		private bool lastKnownAssociatedTenantIdModified;

		/// <summary>
		/// Construct from Adaxes search result
		/// </summary>
		public O365StampingProperties(AdmSearchResult extendingObjResult)
		{
			Load(extendingObjResult);
		}

		public O365StampingProperties(IAdmObject admObject)
		{
			Load(admObject);
		}

		/// <summary>
		/// O365 object ID #3 (from Exchange) stamped to a corresponding Adaxes object - 
		/// this is the main (or real) "GUID" of the linked Exchange object
		/// </summary>
		public Guid? ExchangeObjectId
		{
			get
			{
				return exchangeObjectId;
			}
			set
			{
				// The modified flag is set only on a real change, null to value, value to null or
				// a different GUID, so Save writes nothing when an equal value is assigned again.
				if (((exchangeObjectId == null) != (value == null)) || (exchangeObjectId != null && exchangeObjectId.Value != value.Value)) {
					exchangeObjectId = value;
					exchangeObjectIdModified = true;
				}
			}
		}

		/// <summary>
		/// Stamped to an Adaxes object, the value of the Exchange recipientType attribute
		/// </summary>
		public O365RecipientType? RecipientType
		{
			get
			{
				return recipientType;
			}
			set
			{
				if (recipientType != value)
				{
					recipientType = value;
					recipientTypeModified = true;

					// If the recipient type is nulled out or none, recipient type details must follow and be nulled out
					if (recipientType == null || recipientType.Value == O365RecipientType.None) {
						RecipientTypeDetails = null;
					}
				}
			}
		}

		/// <summary>
		/// Stamped to an Adaxes object, the value of the Exchange recipientTypeDetails attribute
		/// </summary>
		public O365RecipientTypeDetails? RecipientTypeDetails 
		{
			get 
			{
				return recipientTypeDetails;
			}
			set 
			{
				if (recipientTypeDetails != value) {
					recipientTypeDetails = value;
					recipientTypeDetailsModified = true;
				}
			}
		}

		/// <summary>
		/// Stamped to an Adaxes object, the GUID of the linked O365 tenant that this object is linked to
		/// </summary>
		public Guid? LastKnownAssociatedTenantId
		{
			get
			{
				return lastKnownAssociatedTenantId;
			}
			set
			{
				if (((lastKnownAssociatedTenantId == null) != (value == null)) ||
					(lastKnownAssociatedTenantId != null && lastKnownAssociatedTenantId.Value != value.Value))
				{
					lastKnownAssociatedTenantId = value;
					lastKnownAssociatedTenantIdModified = true;
				}
			}
		}

		public void Load(IAdmObject admObject)
		{
			// Only the stamped attributes are pulled into the property cache before they are read.
			admObject.GetInfoEx(RequiredProperties, 0);

			var propertyList = (Interop.Adsi.Cache.IADsPropertyList)admObject;
			exchangeObjectId = AdsiHelper.GetGuidAttributeValue(propertyList, "adm-O365ExchangeObjectId");
			exchangeObjectIdModified = false;

			recipientType = (O365RecipientType?)AdsiHelper.GetAttributeValue<int?>(propertyList,
				"adm-O365ExchangeRecipientType", null);
			recipientTypeModified = false;

			int? recipientTypeDetailsTmp = AdsiHelper.GetAttributeValue<int?>(propertyList,
				"adm-O365ExchangeRecipientTypeDetails", null);

			//Ideally we should have some check, that RecipientType isn't "None", in this case
			//everything's simple and we can think that its really None.
			//But unfortunately when stamping contact we stamp RecipientTypeDetails to null and don't stamp RecipientType at all,
			//so we can't rely on that.
			if (recipientTypeDetailsTmp != null)
			{
				//We need to be prepared to a possible changes in the enum, that's why we check if the casted value is defined.
				//If not, we just set null.
				if (Enum.IsDefined(typeof(O365RecipientTypeDetails), recipientTypeDetailsTmp.Value))
				{
					// A stored number not defined in the enum is read as null, so an older build
					// does not carry an unknown details value into the object.
					recipientTypeDetails = (O365RecipientTypeDetails?)recipientTypeDetailsTmp;
				}
				else
				{
					recipientTypeDetails = null;
				}
			}
			else
			{
				recipientTypeDetails = null;
			}

			// After a load all flags are false, so a Save straight after Load writes nothing.
			recipientTypeDetailsModified = false;

			lastKnownAssociatedTenantId = AdsiHelper.GetGuidAttributeValue(propertyList, "adm-O365LastKnownAssociatedTenantId");
			lastKnownAssociatedTenantIdModified = false;
		}

		public void Reset()
		{
			// The setters are used so that only attributes that held a value are marked for
			// clearing.
			ExchangeObjectId = null;
			RecipientType = null;
			RecipientTypeDetails = null;
			LastKnownAssociatedTenantId = null;
		}

		public void Save(IAdmObject admObject)
		{
			//Most likely to update 1 or 2 of these attributes, hence capacity.
			List<string> changedProps = new List<string>(3);

			if (exchangeObjectIdModified)
			{
				// A null GUID is written as null, which clears the attribute. Otherwise the 16
				// bytes from Guid.ToByteArray are stored.
				admObject.Put("adm-O365ExchangeObjectId", ConvertToBinary(exchangeObjectId));
				changedProps.Add("adm-O365ExchangeObjectId");
			}

			if (recipientTypeModified)
			{
				if (recipientType != null)
				{
					admObject.Put("adm-O365ExchangeRecipientType", (int)recipientType.Value);
				}
				else
				{
					admObject.Put("adm-O365ExchangeRecipientType", null);
				}

				changedProps.Add("adm-O365ExchangeRecipientType");
			}

			if (recipientTypeDetailsModified)
			{
				if (recipientTypeDetails != null)
				{
					admObject.Put("adm-O365ExchangeRecipientTypeDetails", (int)recipientTypeDetails.Value);
				}
				else
				{
					admObject.Put("adm-O365ExchangeRecipientTypeDetails", null);
				}

				changedProps.Add("adm-O365ExchangeRecipientTypeDetails");
			}

			if (lastKnownAssociatedTenantIdModified)
			{
				admObject.Put("adm-O365LastKnownAssociatedTenantId", ConvertToBinary(lastKnownAssociatedTenantId));
				changedProps.Add("adm-O365LastKnownAssociatedTenantId");
			}

			if (changedProps.Count > 0)
			{
				// SetInfoEx is skipped when nothing changed, so an unchanged object costs no
				// directory write.
				admObject.SetInfoEx(changedProps.ToArray());
			}
		}

		private static byte[] ConvertToBinary(Guid? guidValue)
		{
			return guidValue == null ? null : guidValue.Value.ToByteArray();
		}

		private void Load(AdmSearchResult extendingObjSearchResult)
		{
			exchangeObjectId = AdmSearchResult.ExtractGuidValue(extendingObjSearchResult, "adm-O365ExchangeObjectId");
			exchangeObjectIdModified = false;

			// The double cast expects the stored value to be a boxed int or null. Any other type
			// throws InvalidCastException here.
			recipientType = (O365RecipientType?)(int?)AdmSearchResult.ExtractValue(extendingObjSearchResult, "adm-O365ExchangeRecipientType");
			recipientTypeModified = false;

			//Ideally we should have some check, that RecipientType isn't "None", in this case
			//everything's simple and we can think that its really None.
			//But unfortunately when stamping contact we stamp RecipientTypeDetails to null and don't stamp RecipientType at all,
			//so we can't rely on that.
			int? recipientTypeDetailsTmp = (int?)AdmSearchResult.ExtractValue(extendingObjSearchResult, "adm-O365ExchangeRecipientTypeDetails");
			if (recipientTypeDetailsTmp != null)
			{
				//We need to be prepared to a possible changes in the enum, that's why we check if the casted value is defined.
				//If not, we just set null.
				if (Enum.IsDefined(typeof(O365RecipientTypeDetails), recipientTypeDetailsTmp.Value))
				{
					recipientTypeDetails = (O365RecipientTypeDetails?)recipientTypeDetailsTmp;
				}
				else
				{
					recipientTypeDetails = null;
				}
			}
			else
			{
				recipientTypeDetails = null;
			}

			recipientTypeDetailsModified = false;

			lastKnownAssociatedTenantId = AdmSearchResult.ExtractGuidValue(extendingObjSearchResult, "adm-O365LastKnownAssociatedTenantId");
			lastKnownAssociatedTenantIdModified = false;
		}
	}
}
