/*
 * Extends the base AD object properties with just recipient type, recipient type details and
 * primary SMTP address. The parameterless constructor registers the three keys. The value
 * constructor chains to it and assigns the values, including the inherited Guid, DistinguishedName
 * and DisplayName. It then marks every property unmodified, so the supplied values form the
 * starting state. RecipientTypeDetails has no setter, and neither constructor assigns it.
 */
using System;

using Daldalio.Adaxes.Adsi.PowerShell;

namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands
{
    internal class ReducedRecipientPropertySet : ADObjectPropertySet
    {
        private const string RecipientTypeFieldName = "RecipientType";
        private const string RecipientTypeDetailsFieldName = "RecipientTypeDetails";
        private const string PrimarySmtpAddressFieldName = "PrimarySmtpAddress";

        public ReducedRecipientPropertySet()
        {
            Properties.Add(
                RecipientTypeFieldName,
                new PSProperty(
                    RecipientTypeFieldName,
                    RecipientTypeConverter));
            Properties.Add(
                RecipientTypeDetailsFieldName,
                new PSProperty(
                    RecipientTypeDetailsFieldName,
                    RecipientTypeDetailsConverter));
            Properties.Add(
                PrimarySmtpAddressFieldName,
                new PSProperty(
                    PrimarySmtpAddressFieldName,
                    StringPSPropertyConverter.Instance));
        }

        /// <summary>
        /// this() must run first so the keys exist before the private setters index Properties.
        /// </summary>
        internal ReducedRecipientPropertySet(Guid guid, string distinguishedName, RecipientType recipientType,
            string displayName, string primarySmtpAddress) : this()
        {

            Guid = guid;
            DistinguishedName = distinguishedName;
            RecipientType = recipientType;
            DisplayName = displayName;
            PrimarySmtpAddress = primarySmtpAddress;

            this.MarkAllPropertiesAsUnmodified();
        }

        public RecipientType RecipientType
        {
            get { return Properties[RecipientTypeFieldName].GetValueAs<RecipientType>(); }
            private set { Properties[RecipientTypeFieldName].Value = value; }
        }

        public string PrimarySmtpAddress
        {
            get { return Properties[PrimarySmtpAddressFieldName].GetValueAs<string>(); }
            private set { Properties[PrimarySmtpAddressFieldName].Value = value; }
        }

        /// <summary>
        /// Read-only; neither constructor gives it a value, so reads return whatever its PSProperty
        /// holds.
        /// </summary>
        public PSRecipientTypeDetails RecipientTypeDetails
        {
            get { return Properties[RecipientTypeDetailsFieldName].GetValueAs<PSRecipientTypeDetails>(); }
        }
    }
}
