/*
 * Wraps one Exchange proxy (e-mail) address as a list box item, so the address can be shown,
 * edited and converted back into an address object. The constructor that takes an address copies
 * its text, validity, primary flag and prefix into fields, and stores the address, prefix and any
 * UM extension and phone context in Properties. ToAdmProxyAddress later rebuilds an address object
 * from those same Properties entries and the Prefix. MakeMeExternal moves the item into the
 * external address group, which IsInExternalAddressGroup then reports.
 */
using System;
using System.Globalization;
using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Adsi.Exchange;
using Daldalio.Adaxes.Web.Resources;
using Daldalio.Adaxes.Web.ManageDirectory.Controls.Exchange;

namespace Daldalio.Adaxes.Web.ManageDirectory.Controls.Exchange
{
    public class ExchangeEmailAddressesListBoxItem : ListBoxItem
    {
        /// <summary>
        /// Group name written into the groupName property by MakeMeExternal and matched by
        /// IsInExternalAddressGroup and IsExternalAddressGroupName.
        /// </summary>
        const string ExternalAddressGroupName = "externalEmailAddress";

        /// <summary>
        /// Property keys shared by the constructor, ToAdmProxyAddress and MakeMeExternal;
        /// AddressFieldName also serves as the parameter name in the constructor's
        /// ArgumentNullException.
        /// </summary>
        const string AddressFieldName = "address";
        const string GroupFieldName = "groupName";
        const string ExtensionFieldName = "extension";
        const string PhoneContextFieldName = "phoneContext";

        bool isExternal;
        bool isPrimary;
        bool isValid = true;

        string addressType;
        string prefix;

        public ExchangeEmailAddressesListBoxItem(string value, string itemTitle) : base(value, itemTitle) { }

        public ExchangeEmailAddressesListBoxItem() { }


        public ExchangeEmailAddressesListBoxItem(IAdmExchangeProxyAddress address)
        {
            if (address == null)
            {
                throw new ArgumentNullException(AddressFieldName);
            }

            Value = address.ToString();
            Name = address.Address;
            string reason;
            isValid = address.IsValid(out reason);
            isPrimary = address.IsPrimary;

            // The prefix case follows the primary flag: a primary SMTP address gets "SMTP" and a
            // secondary one "smtp".
            prefix = address.IsPrimary ? address.Prefix.ToUpperInvariant() : address.Prefix.ToLowerInvariant();

            Properties.Add(AddressFieldName, address.Address);
            Properties.Add(GroupFieldName, address.Prefix);

            // Address types outside the three cases below leave AddressType as an empty string.
            addressType = String.Empty;
            switch (address.AddressType)
            {
                case ADM_EXCHANGE_ADDRTYPE_ENUM.ADM_EXCHANGE_ADDRTYPE_SMTP:
                    addressType = "smtp";
                    break;
                case ADM_EXCHANGE_ADDRTYPE_ENUM.ADM_EXCHANGE_ADDRTYPE_EUM:
                    addressType = "eum";
                    break;
                case ADM_EXCHANGE_ADDRTYPE_ENUM.ADM_EXCHANGE_ADDRTYPE_CUSTOM:
                    addressType = "custom";
                    break;
            }

            // Only UM addresses carry an extension and phone context, and the EUM branch of
            // ToAdmProxyAddress reads these two properties back.
            IAdmExchangeUMProxyAddress umAdr = address as IAdmExchangeUMProxyAddress;
            if (umAdr != null)
            {
                Properties.Add(ExtensionFieldName, umAdr.Extension);
                Properties.Add(PhoneContextFieldName, umAdr.PhoneContext);
            }
        }

        public bool IsExternal
        {
            get { return isExternal; }
            set { isExternal = value; }
        }

        public bool IsPrimary
        {
            get { return isPrimary; }
            set { isPrimary = value; }
        }

        public bool IsValid
        {
            get { return isValid; }
            set { isValid = value; }
        }

        /// <summary>
        /// Compares the stored group name ordinally and case-sensitively, so the group counts only
        /// when it matches "externalEmailAddress" exactly.
        /// </summary>
        public bool IsInExternalAddressGroup
        {
            get
            {
                string groupName = this.GetPropertyValue<string>(GroupFieldName);
                return StringComparer.Ordinal.Equals(groupName, ExternalAddressGroupName);
            }
        }

        public string AddressType
        {
            get { return addressType; }
            set { addressType = value; }
        }

        public string Prefix
        {
            get { return prefix; }
            set { prefix = value; }
        }

        public IAdmExchangeProxyAddress ToAdmProxyAddress()
        {
            AdmExchangeProxyAddress result;

            // Prefix is upper-cased before the switch, so a secondary "smtp" prefix still takes
            // the SMTP branch; any unmatched prefix, such as "X400", becomes a custom address with
            // the prefix kept in its original case.
            switch (Prefix.ToUpper(CultureInfo.InvariantCulture))
            {
                case "SMTP":
                    {
                        string address = Properties[AddressFieldName].ToString();
                        result = new AdmExchangeSmtpProxyAddress(address);
                        break;
                    }
                case "EUM":
                    {
                        string extension = Properties[ExtensionFieldName].ToString();
                        string phoneContext = Properties[PhoneContextFieldName].ToString();
                        result = new AdmExchangeUMProxyAddress(extension, phoneContext);
                        break;
                    }
                default:
                    {
                        string address = Properties[AddressFieldName].ToString();
                        string type = Prefix;
                        result = new AdmExchangeCustomProxyAddress(type, address);
                        break;
                    }
            }
            // The primary flag comes from the IsPrimary property and not from the prefix case, so
            // setting IsPrimary after construction decides the result.
            result.IsPrimary = IsPrimary;

            return result;
        }

        /// <summary>
        /// After this call Name shows the full Value string, and the group change makes
        /// IsInExternalAddressGroup return true.
        /// </summary>
        public void MakeMeExternal()
        {
            IsExternal = true;
            Name = Value;
            Properties[GroupFieldName] = ExternalAddressGroupName;
        }

        /// <summary>
        /// Unlike IsInExternalAddressGroup, this comparison ignores case.
        /// </summary>
        public static bool IsExternalAddressGroupName(string groupName)
        {
            return StringComparer.OrdinalIgnoreCase.Equals(ExternalAddressGroupName, groupName);
        }
    }
}
