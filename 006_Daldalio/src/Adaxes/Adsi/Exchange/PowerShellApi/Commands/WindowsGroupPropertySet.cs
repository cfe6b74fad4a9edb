/*
 * Represents a Windows group in property-set form by adding notes, organizational unit, phonetic
 * and simple display names, recipient type and its details, SAM account name and SID to the base
 * object set. The parameterless constructor registers one entry per name, using the string
 * converter for text values and the recipient-type converters for the two type values. The value
 * constructor fills the entries through private setters, so after construction callers can only
 * read these properties.
 */
using System;

using Daldalio.Adaxes.Adsi.PowerShell;

namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands
{
    /// <summary>
    /// Represents a group property set for a group as it is in the new Admin Console API.
    /// </summary>
    internal class WindowsGroupPropertySet : ADObjectPropertySet
    {
        /// <summary>
        /// These public names are the keys into Properties; each getter and setter looks up its
        /// entry by the same constant.
        /// </summary>
        public const string NotesFieldName = "Notes";
        public const string OrganizationalUnitFieldName = "OrganizationalUnit";
        public const string PhoneticDisplayNameFieldName = "PhoneticDisplayName";
        public const string RecipientTypeFieldName = "RecipientType";
        public const string RecipientTypeDetailsFieldName = "RecipientTypeDetails";
        public const string SamAccountNameFieldName = "SamAccountName";
        public const string SimpleDisplayNameFieldName = "SimpleDisplayName";
        public const string SidFieldName = "Sid";

        public WindowsGroupPropertySet()
        {
            Properties.Add(NotesFieldName, new PSProperty(NotesFieldName, StringPSPropertyConverter.Instance));
            Properties.Add(OrganizationalUnitFieldName, new PSProperty(OrganizationalUnitFieldName, StringPSPropertyConverter.Instance));
            Properties.Add(PhoneticDisplayNameFieldName, new PSProperty(PhoneticDisplayNameFieldName, StringPSPropertyConverter.Instance));
            // RecipientTypeConverter and RecipientTypeDetailsConverter are not declared in this
            // class, so they come from the base class.
            Properties.Add(RecipientTypeFieldName, new PSProperty(RecipientTypeFieldName, RecipientTypeConverter));
            Properties.Add(RecipientTypeDetailsFieldName, new PSProperty(RecipientTypeDetailsFieldName, RecipientTypeDetailsConverter));
            Properties.Add(SamAccountNameFieldName, new PSProperty(SamAccountNameFieldName, StringPSPropertyConverter.Instance));
            Properties.Add(SimpleDisplayNameFieldName, new PSProperty(SimpleDisplayNameFieldName, StringPSPropertyConverter.Instance));
            Properties.Add(SidFieldName, new PSProperty(SidFieldName, StringPSPropertyConverter.Instance));
        }

        /// <summary>
        /// The body runs after this(), so every setter it calls finds its entry already registered.
        /// </summary>
        public WindowsGroupPropertySet(
            Guid guid,
            string displayName,
            string notes,
            string organizationalUnit,
            string phoneticDisplayName,
            RecipientType recipientType,
            string samAccountName,
            string simpleDisplayName,
            string sid)
            : this()
        {
            // Guid and DisplayName are not declared in this class; their setters come from the
            // base set.
            this.Guid = guid;
            this.DisplayName = displayName;
            this.Notes = notes;
            this.OrganizationalUnit = organizationalUnit;
            this.PhoneticDisplayName = phoneticDisplayName;
            // RecipientTypeDetails has no setter and is not a constructor argument, so this
            // constructor leaves its entry as registered.
            this.RecipientType = recipientType;
            this.SamAccountName = samAccountName;
            this.SimpleDisplayName = simpleDisplayName;
            this.Sid = sid;
        }

        public string Notes
        {
            get
            {
                // Like the other properties here, its setter is private, so only the value
                // constructor can assign it.
                return Properties[NotesFieldName].GetValueAs<string>();
            }
            private set
            {
                Properties[NotesFieldName].Value = value;
            }
        }

        public string OrganizationalUnit
        {
            get
            {
                return Properties[OrganizationalUnitFieldName].GetValueAs<string>();
            }
            private set
            {
                Properties[OrganizationalUnitFieldName].Value = value;
            }
        }

        public string PhoneticDisplayName
        {
            get
            {
                return Properties[PhoneticDisplayNameFieldName].GetValueAs<string>();
            }
            private set
            {
                Properties[PhoneticDisplayNameFieldName].Value = value;
            }
        }

        public RecipientType RecipientType
        {
            get
            {
                return Properties[RecipientTypeFieldName].GetValueAs<RecipientType>();
            }
            private set
            {
                Properties[RecipientTypeFieldName].Value = value;
            }
        }

        public PSRecipientTypeDetails RecipientTypeDetails
        {
            get
            {
                // This class never writes this entry; the getter only converts whatever the entry
                // holds to PSRecipientTypeDetails.
                return Properties[RecipientTypeDetailsFieldName].GetValueAs<PSRecipientTypeDetails>();
            }
        }

        public string SamAccountName
        {
            get
            {
                return Properties[SamAccountNameFieldName].GetValueAs<string>();
            }
            private set
            {
                Properties[SamAccountNameFieldName].Value = value;
            }
        }

        public string SimpleDisplayName
        {
            get
            {
                return Properties[SimpleDisplayNameFieldName].GetValueAs<string>();
            }
            private set
            {
                Properties[SimpleDisplayNameFieldName].Value = value;
            }
        }

        public string Sid
        {
            get
            {
                return Properties[SidFieldName].GetValueAs<string>();
            }
            // The SID is stored as a string entry, through the same string converter as the text
            // properties.
            private set
            {
                Properties[SidFieldName].Value = value;
            }
        }
    }
}
