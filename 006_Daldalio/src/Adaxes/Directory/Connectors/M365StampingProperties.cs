/*
 * Caches five Microsoft 365 stamping attributes of one directory object and writes back only the
 * ones that change. The constructor calls Load, which fetches the attributes into the object's
 * property cache, converts them to typed values and clears every modified flag. Each property
 * setter sets its flag only when the new value differs from the current one. Reset clears values
 * through those setters, and Save puts each flagged attribute on the object and commits only those
 * names in a single SetInfoEx call. Save does not clear the flags; they are reset only by Load.
 */
using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Exchange.PowerShellApi;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Interop.Adsi.Cache;

namespace Daldalio.Adaxes.Directory.Connectors
{
    /// <summary>
    /// Access to M365 stamping properties associated with single AdmObject. Tracks modifications.
    /// </summary>
    internal class M365StampingProperties
    {
        /// <summary>
        /// Names fetched together by Load; Save writes this same set of attribute names.
        /// </summary>
        public static readonly string[] RequiredProperties =
        {
            "adm-O365ExchangeObjectId",
            "adm-O365ExchangeRecipientType",
            "adm-O365ExchangeRecipientTypeDetails",

            "adm-O365LastKnownAssociatedTenantId",

            "adm-O365ObjectId",
        };

        /// <summary>
        /// Each value is paired with a flag that marks it for Save; Load sets the flag to false and
        /// the setter sets it to true.
        /// </summary>
        private Guid? exchangeObjectId;
        private bool exchangeObjectIdModified;
        private ExchangeOnlineRecipientType? recipientType;
        private bool recipientTypeModified;
        private ExchangeOnlineRecipientTypeDetails? recipientTypeDetails;
        private bool recipientTypeDetailsModified;
        private Guid? lastKnownAssociatedTenantId;
        private bool lastKnownAssociatedTenantIdModified;

        private Guid? externalDirectoryObjectId;
        private bool externalDirectoryObjectIdModified;

        public M365StampingProperties(IAdmObject admObject)
        {
            Load(admObject);
        }

        public Guid? ExchangeObjectId
        {
            get { return exchangeObjectId; }
            set
            {
                if (exchangeObjectId != value)
                {
                    exchangeObjectId = value;
                    exchangeObjectIdModified = true;
                }
            }
        }

        public ExchangeOnlineRecipientType? RecipientType
        {
            get { return recipientType; }
            set
            {
                // Comparing nullable values means assigning the current value, including null to
                // null, leaves the flag unset.
                if (recipientType != value)
                {
                    recipientType = value;
                    recipientTypeModified = true;

                    // if recipient type is cleared, details should be reset as well
                    if (recipientType == null || recipientType == ExchangeOnlineRecipientType.None)
                    {
                        RecipientTypeDetails = null;
                    }
                }
            }
        }

        public ExchangeOnlineRecipientTypeDetails? RecipientTypeDetails
        {
            get { return recipientTypeDetails; }
            set
            {
                if (recipientTypeDetails != value)
                {
                    recipientTypeDetails = value;
                    recipientTypeDetailsModified = true;
                }
            }
        }

        public Guid? LastKnownAssociatedTenantId
        {
            get { return lastKnownAssociatedTenantId; }
            set
            {
                if (lastKnownAssociatedTenantId != value)
                {
                    lastKnownAssociatedTenantId = value;
                    lastKnownAssociatedTenantIdModified = true;
                }
            }
        }

        public Guid? ExternalDirectoryObjectId
        {
            get { return externalDirectoryObjectId; }
            set
            {
                if (externalDirectoryObjectId != value)
                {
                    externalDirectoryObjectId = value;
                    externalDirectoryObjectIdModified = true;
                }
            }
        }

        public void Load(IAdmObject admObject)
        {
            ((Daldalio.Adaxes.Interop.Adsi.IADs)admObject).GetInfoEx(RequiredProperties, 0);
            // The same object is read through its property-list interface after GetInfoEx has
            // filled the cache with RequiredProperties.
            Interop.Adsi.Cache.IADsPropertyList admObjectProperties = (Interop.Adsi.Cache.IADsPropertyList)(object)admObject;

            exchangeObjectId = AdsiHelper.GetGuidAttributeValue(
                admObjectProperties, "adm-O365ExchangeObjectId");
            exchangeObjectIdModified = false;

            // The integer is cast to the enum without a range check, so an undefined stored number
            // is kept as an unnamed enum value.
            recipientType = AdsiHelper.GetAttributeValue<int?>(
                admObjectProperties, "adm-O365ExchangeRecipientType", null) is int recipientTypeValue
                ? (ExchangeOnlineRecipientType?)recipientTypeValue
                : null;
            recipientTypeModified = false;

            int? typeDetailsValue = AdsiHelper.GetAttributeValue<int?>(
                admObjectProperties, "adm-O365ExchangeRecipientTypeDetails", null);
            // Details are checked with Enum.IsDefined; an undefined stored number loads as null.
            // Because its flag stays false, Save leaves the stored number alone unless details are
            // assigned later.
            if (typeDetailsValue != null &&
                Enum.IsDefined(typeof(ExchangeOnlineRecipientTypeDetails), typeDetailsValue.Value))
            {
                recipientTypeDetails = (ExchangeOnlineRecipientTypeDetails?)typeDetailsValue;
            }
            else
            {
                recipientTypeDetails = null;
            }
            recipientTypeDetailsModified = false;

            lastKnownAssociatedTenantId = AdsiHelper.GetGuidAttributeValue(
                admObjectProperties, "adm-O365LastKnownAssociatedTenantId");
            lastKnownAssociatedTenantIdModified = false;

            externalDirectoryObjectId = AdsiHelper.GetGuidAttributeValue(
                admObjectProperties, "adm-O365ObjectId");
            externalDirectoryObjectIdModified = false;
        }

        public void Reset(bool resetExternalDirectoryObjectId)
        {
            ExchangeObjectId = null;

            // Clearing the type also clears details, but only when the type actually changes. The
            // next line is still needed when the type is already null while details hold a value.
            RecipientType = null;
            RecipientTypeDetails = null;

            LastKnownAssociatedTenantId = null;

            // The external directory object id is kept unless the caller asks for it to be cleared
            // too.
            if (resetExternalDirectoryObjectId)
            {
                ExternalDirectoryObjectId = null;
            }
        }

        public void Save(IAdmObject admObject)
        {
            // Three is only the starting capacity; the list grows if all five attributes changed.
            List<string> changedAttributes = new List<string>(3);

            if (exchangeObjectIdModified)
            {
                // A null id becomes a null byte array, so the attribute is put with null.
                admObject.Put("adm-O365ExchangeObjectId", ConvertToBinary(exchangeObjectId));
                changedAttributes.Add("adm-O365ExchangeObjectId");
            }

            if (recipientTypeModified)
            {
                if (recipientType != null)
                {
                    admObject.Put("adm-O365ExchangeRecipientType", (int)recipientType);
                }
                else
                {
                    admObject.Put("adm-O365ExchangeRecipientType", null);
                }
                changedAttributes.Add("adm-O365ExchangeRecipientType");
            }

            if (recipientTypeDetailsModified)
            {
                if (recipientTypeDetails != null)
                {
                    admObject.Put("adm-O365ExchangeRecipientTypeDetails", (int)recipientTypeDetails);
                }
                else
                {
                    admObject.Put("adm-O365ExchangeRecipientTypeDetails", null);
                }
                changedAttributes.Add("adm-O365ExchangeRecipientTypeDetails");
            }

            if (lastKnownAssociatedTenantIdModified)
            {
                admObject.Put("adm-O365LastKnownAssociatedTenantId",
                    ConvertToBinary(lastKnownAssociatedTenantId));
                changedAttributes.Add("adm-O365LastKnownAssociatedTenantId");
            }

            if (externalDirectoryObjectIdModified)
            {
                admObject.Put("adm-O365ObjectId",
                    ConvertToBinary(externalDirectoryObjectId));
                changedAttributes.Add("adm-O365ObjectId");
            }

            // When nothing is flagged, no SetInfoEx call is made.
            if (changedAttributes.Count > 0)
            {
                admObject.SetInfoEx(changedAttributes.ToArray());
            }
        }

        private static byte[] ConvertToBinary(Guid? guidValue)
        {
            // Guid.ToByteArray gives the 16-byte binary form of the id.
            return guidValue.HasValue ? guidValue.Value.ToByteArray() : null;
        }
    }
}
