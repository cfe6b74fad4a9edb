/*
 * Describes a person-type directory object as a set of PowerShell properties. These are text
 * fields, three string arrays and two recipient-type values, added on top of what
 * ADObjectPropertySet already holds. The parameterless constructor registers every name in
 * Properties with its converter. The typed accessors then read and write those entries by the same
 * constant keys, so a key must be registered before any accessor touches it. The value constructor
 * runs the parameterless one first, assigns everything through Init, and then calls
 * MarkAllPropertiesAsUnmodified. Setters are private, so code outside the class can only read the
 * values.
 */
using System;

using Daldalio.Adaxes.Adsi.PowerShell;

namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands
{
    /// <summary>
    /// Guid, DisplayName, RecipientTypeConverter and RecipientTypeDetailsConverter are not declared
    /// here; they come from the base classes.
    /// </summary>
    internal class OrgPersonPresentationObjectPropertySet : ADObjectPropertySet
    {
        /// <summary>
        /// Each constant serves twice: as the key in Properties and as the name given to its
        /// PSProperty. Changing one string therefore changes both the lookup key and the property
        /// name.
        /// </summary>
        public const string CityFieldName = @"City";
        public const string CompanyFieldName = @"Company";
        public const string DepartmentFieldName = @"Department";
        public const string FaxFieldName = @"Fax";
        public const string FirstNameFieldName = @"FirstName";
        public const string HomePhoneFieldName = @"HomePhone";
        public const string InitialsFieldName = @"Initials";
        public const string LastNameFieldName = @"LastName";
        public const string MobilePhoneFieldName = @"MobilePhone";
        public const string NotesFieldName = @"Notes";
        public const string OfficeFieldName = @"Office";
        public const string OtherFaxFieldName = @"OtherFax";
        public const string OtherHomePhoneFieldName = @"OtherHomePhone";
        public const string OtherTelephoneFieldName = @"OtherTelephone";
        public const string PagerFieldName = @"Pager";
        public const string PhoneFieldName = @"Phone";
        public const string PostalCodeFieldName = @"PostalCode";
        public const string SimpleDisplayNameFieldName = @"SimpleDisplayName";
        public const string StateOrProvinceFieldName = @"StateOrProvince";
        public const string StreetAddressFieldName = @"StreetAddress";
        public const string TitleFieldName = @"Title";
        public const string WebPageFieldName = @"WebPage";
        /// <summary>
        /// The two recipient-type keys are registered with the inherited converters rather than a
        /// string converter, and their accessors return enum-typed values.
        /// </summary>
        public const string RecipientTypeFieldName = @"RecipientType";
        public const string RecipientTypeDetailsFieldName = @"RecipientTypeDetails";
        public const string WindowsEmailAddressFieldName = @"WindowsEmailAddress";

        /// <summary>
        /// Registers all 25 keys declared above, each exactly once, so every accessor finds its
        /// entry. The value constructor chains here with this() for that reason.
        /// </summary>
        public OrgPersonPresentationObjectPropertySet()
        {
            // Every single-valued text field shares the one StringPSPropertyConverter.Instance.
            // The key passed to Add and the name passed to PSProperty are always the same
            // constant.
            Properties.Add(
                CityFieldName,
                new PSProperty(
                    CityFieldName,
                    StringPSPropertyConverter.Instance));
            Properties.Add(
                CompanyFieldName,
                new PSProperty(
                    CompanyFieldName,
                    StringPSPropertyConverter.Instance));
            Properties.Add(
                DepartmentFieldName,
                new PSProperty(
                    DepartmentFieldName,
                    StringPSPropertyConverter.Instance));
            Properties.Add(
                FaxFieldName,
                new PSProperty(
                    FaxFieldName,
                    StringPSPropertyConverter.Instance));
            Properties.Add(
                FirstNameFieldName,
                new PSProperty(
                    FirstNameFieldName,
                    StringPSPropertyConverter.Instance));
            Properties.Add(
                HomePhoneFieldName,
                new PSProperty(
                    HomePhoneFieldName,
                    StringPSPropertyConverter.Instance));
            Properties.Add(
                InitialsFieldName,
                new PSProperty(
                    InitialsFieldName,
                    StringPSPropertyConverter.Instance));
            Properties.Add(
                LastNameFieldName,
                new PSProperty(
                    LastNameFieldName,
                    StringPSPropertyConverter.Instance));
            Properties.Add(
                MobilePhoneFieldName,
                new PSProperty(
                    MobilePhoneFieldName,
                    StringPSPropertyConverter.Instance));
            Properties.Add(
                NotesFieldName,
                new PSProperty(
                    NotesFieldName,
                    StringPSPropertyConverter.Instance));
            Properties.Add(
                OfficeFieldName,
                new PSProperty(
                    OfficeFieldName,
                    StringPSPropertyConverter.Instance));
            // OtherFax, OtherHomePhone and OtherTelephone are the only multi-valued entries in
            // this set. They use PrimitivesPSPropertyConverter.StringsConverter, and their
            // accessors work with string[] instead of string.
            Properties.Add(
                OtherFaxFieldName,
                new PSProperty(
                    OtherFaxFieldName,
                    PrimitivesPSPropertyConverter.StringsConverter));
            Properties.Add(
                OtherHomePhoneFieldName,
                new PSProperty(
                    OtherHomePhoneFieldName,
                    PrimitivesPSPropertyConverter.StringsConverter));
            Properties.Add(
                OtherTelephoneFieldName,
                new PSProperty(
                    OtherTelephoneFieldName,
                    PrimitivesPSPropertyConverter.StringsConverter));
            Properties.Add(
                PagerFieldName,
                new PSProperty(
                    PagerFieldName,
                    StringPSPropertyConverter.Instance));
            Properties.Add(
                PhoneFieldName,
                new PSProperty(
                    PhoneFieldName,
                    StringPSPropertyConverter.Instance));
            Properties.Add(
                PostalCodeFieldName,
                new PSProperty(
                    PostalCodeFieldName,
                    StringPSPropertyConverter.Instance));
            Properties.Add(
                SimpleDisplayNameFieldName,
                new PSProperty(
                    SimpleDisplayNameFieldName,
                    StringPSPropertyConverter.Instance));
            Properties.Add(
                StateOrProvinceFieldName,
                new PSProperty(
                    StateOrProvinceFieldName,
                    StringPSPropertyConverter.Instance));
            Properties.Add(
                StreetAddressFieldName,
                new PSProperty(
                    StreetAddressFieldName,
                    StringPSPropertyConverter.Instance));
            Properties.Add(
                TitleFieldName,
                new PSProperty(
                    TitleFieldName,
                    StringPSPropertyConverter.Instance));
            Properties.Add(
                WebPageFieldName,
                new PSProperty(
                    WebPageFieldName,
                    StringPSPropertyConverter.Instance));
            Properties.Add(
                WindowsEmailAddressFieldName,
                new PSProperty(
                    WindowsEmailAddressFieldName,
                    StringPSPropertyConverter.Instance));
            // Registered with the inherited RecipientTypeConverter, and read back by the
            // RecipientType accessor as a RecipientType value.
            Properties.Add(
                RecipientTypeFieldName,
                new PSProperty(
                    RecipientTypeFieldName,
                    RecipientTypeConverter));
            // Registered here, but nothing in this class assigns it; neither Init nor the value
            // constructor sets it.
            Properties.Add(
                RecipientTypeDetailsFieldName,
                new PSProperty(
                    RecipientTypeDetailsFieldName,
                    RecipientTypeDetailsConverter));
        }

        /// <summary>
        /// Builds a populated set from individual values. this() runs first so the entries written
        /// by Init's private setters already exist. There is a recipientType argument but none for
        /// recipient type details.
        /// </summary>
        internal OrgPersonPresentationObjectPropertySet(Guid guid, string city, string company,
            string department, string displayName, string fax, string firstName, string homePhone,
            string initials, string lastName, string mobilePhone, string notes, string office,
            string[] otherFax, string[] otherHomePhone, string[] otherTelephone, string pager, string phone,
            string postalCode, string simpleDisplayName, string stateOrProvince, string streetAddress,
            string title, string webPage, string windowsEmailAddress, RecipientType recipientType) : this()
        {
            // Init is protected, so derived classes can run the same assignment sequence.
            Init(guid, city, company, department, displayName, fax, firstName, homePhone, initials, lastName,
                mobilePhone, notes, office, otherFax, otherHomePhone, otherTelephone, pager, phone, postalCode,
                simpleDisplayName, stateOrProvince, streetAddress, title, webPage, windowsEmailAddress,
                recipientType);

            // Called after Init so the values just assigned serve as the starting state of the
            // set, not as edits made after creation.
            MarkAllPropertiesAsUnmodified();
        }

        /// <summary>
        /// Each accessor below follows one pattern: the getter converts the stored value with
        /// GetValueAs&lt;T&gt;, and the private setter writes Value on the same entry. Only code
        /// inside this class can change a value, and within it only Init calls the setters.
        /// </summary>
        public string City
        {
            get { return Properties[CityFieldName].GetValueAs<string>(); }
            private set { Properties[CityFieldName].Value = value; }
        }

        public string Company
        {
            get { return Properties[CompanyFieldName].GetValueAs<string>(); }
            private set { Properties[CompanyFieldName].Value = value; }
        }

        public string Department
        {
            get { return Properties[DepartmentFieldName].GetValueAs<string>(); }
            private set { Properties[DepartmentFieldName].Value = value; }
        }

        public string Fax
        {
            get { return Properties[FaxFieldName].GetValueAs<string>(); }
            private set { Properties[FaxFieldName].Value = value; }
        }

        public string FirstName
        {
            get { return Properties[FirstNameFieldName].GetValueAs<string>(); }
            private set { Properties[FirstNameFieldName].Value = value; }
        }

        public string HomePhone
        {
            get { return Properties[HomePhoneFieldName].GetValueAs<string>(); }
            private set { Properties[HomePhoneFieldName].Value = value; }
        }

        public string Initials
        {
            get { return Properties[InitialsFieldName].GetValueAs<string>(); }
            private set { Properties[InitialsFieldName].Value = value; }
        }

        public string LastName
        {
            get { return Properties[LastNameFieldName].GetValueAs<string>(); }
            private set { Properties[LastNameFieldName].Value = value; }
        }

        public string MobilePhone
        {
            get { return Properties[MobilePhoneFieldName].GetValueAs<string>(); }
            private set { Properties[MobilePhoneFieldName].Value = value; }
        }

        public string Notes
        {
            get { return Properties[NotesFieldName].GetValueAs<string>(); }
            private set { Properties[NotesFieldName].Value = value; }
        }

        public string Office
        {
            get { return Properties[OfficeFieldName].GetValueAs<string>(); }
            private set { Properties[OfficeFieldName].Value = value; }
        }

        /// <summary>
        /// Array-valued: GetValueAs&lt;string[]&gt; pairs with the StringsConverter registered for
        /// this key.
        /// </summary>
        public string[] OtherFax
        {
            get { return Properties[OtherFaxFieldName].GetValueAs<string[]>(); }
            private set { Properties[OtherFaxFieldName].Value = value; }
        }

        public string[] OtherHomePhone
        {
            get { return Properties[OtherHomePhoneFieldName].GetValueAs<string[]>(); }
            private set { Properties[OtherHomePhoneFieldName].Value = value; }
        }

        public string[] OtherTelephone
        {
            get { return Properties[OtherTelephoneFieldName].GetValueAs<string[]>(); }
            private set { Properties[OtherTelephoneFieldName].Value = value; }
        }

        public string Pager
        {
            get { return Properties[PagerFieldName].GetValueAs<string>(); }
            private set { Properties[PagerFieldName].Value = value; }
        }

        public string Phone
        {
            get { return Properties[PhoneFieldName].GetValueAs<string>(); }
            private set { Properties[PhoneFieldName].Value = value; }
        }

        public string PostalCode
        {
            get { return Properties[PostalCodeFieldName].GetValueAs<string>(); }
            private set { Properties[PostalCodeFieldName].Value = value; }
        }

        public string SimpleDisplayName
        {
            get { return Properties[SimpleDisplayNameFieldName].GetValueAs<string>(); }
            private set { Properties[SimpleDisplayNameFieldName].Value = value; }
        }

        public string StateOrProvince
        {
            get { return Properties[StateOrProvinceFieldName].GetValueAs<string>(); }
            private set { Properties[StateOrProvinceFieldName].Value = value; }
        }

        public string StreetAddress
        {
            get { return Properties[StreetAddressFieldName].GetValueAs<string>(); }
            private set { Properties[StreetAddressFieldName].Value = value; }
        }

        public string Title
        {
            get { return Properties[TitleFieldName].GetValueAs<string>(); }
            private set { Properties[TitleFieldName].Value = value; }
        }

        public string WebPage
        {
            get { return Properties[WebPageFieldName].GetValueAs<string>(); }
            private set { Properties[WebPageFieldName].Value = value; }
        }

        public string WindowsEmailAddress
        {
            get { return Properties[WindowsEmailAddressFieldName].GetValueAs<string>(); }
            private set { Properties[WindowsEmailAddressFieldName].Value = value; }
        }

        /// <summary>
        /// The property has the same name as its enum type. C# still resolves the type argument of
        /// GetValueAs to the enum and the member access to the property, so the name can serve both
        /// roles here.
        /// </summary>
        public RecipientType RecipientType
        {
            get { return Properties[RecipientTypeFieldName].GetValueAs<RecipientType>(); }
            private set { Properties[RecipientTypeFieldName].Value = value; }
        }

        /// <summary>
        /// Read-only, with no setter, so no code in this class writes it, and neither constructor
        /// supplies a value for it.
        /// </summary>
        public PSRecipientTypeDetails RecipientTypeDetails
        {
            get { return Properties[RecipientTypeDetailsFieldName].GetValueAs<PSRecipientTypeDetails>(); }
        }

        /// <summary>
        /// Assigns each argument to its property through the setters, which write into Properties.
        /// Every constructor of this class either is the parameterless one or chains to it, so the
        /// keys are always registered before Init runs. Guid and DisplayName are inherited; the
        /// remaining targets are the accessors above.
        /// </summary>
        protected void Init(Guid guid, string city, string company, string department, string displayName,
            string fax, string firstName, string homePhone, string initials, string lastName,
            string mobilePhone, string notes, string office, string[] otherFax, string[] otherHomePhone,
            string[] otherTelephone, string pager, string phone, string postalCode, string simpleDisplayName,
            string stateOrProvince, string streetAddress, string title, string webPage, string windowsEmailAddress,
            RecipientType recipientType)
        {
            // Guid and DisplayName (a few lines down) go to inherited members; displayName has no
            // accessor of its own in this class.
            Guid = guid;
            City = city;
            Company = company;
            Department = department;
            DisplayName = displayName;
            Fax = fax;
            FirstName = firstName;
            HomePhone = homePhone;
            Initials = initials;
            LastName = lastName;
            MobilePhone = mobilePhone;
            Notes = notes;
            Office = office;
            // The three array arguments are handed to their setters unchanged by this method, null
            // included.
            OtherFax = otherFax;
            OtherHomePhone = otherHomePhone;
            OtherTelephone = otherTelephone;
            Pager = pager;
            Phone = phone;
            PostalCode = postalCode;
            SimpleDisplayName = simpleDisplayName;
            StateOrProvince = stateOrProvince;
            StreetAddress = streetAddress;
            Title = title;
            WebPage = webPage;
            WindowsEmailAddress = windowsEmailAddress;
            // The last assignment; RecipientTypeDetails is left untouched.
            RecipientType = recipientType;
        }
    }
}
