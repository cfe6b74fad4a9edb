using System;
using System.Xml.Serialization;
using Daldalio.Adaxes.Interop.Adsi.CloudServices.Office365;

namespace Daldalio.Adaxes.Adsi.CloudServices.Office365
{
    /// <summary>
    /// Company information of a registered Microsoft 365 tenant as the older Office 365 tenant
    /// objects keep it (adm-O365TenantCompanyInfo, in its XmlSerializer form); the same fields as
    /// AdmM365TenantCompanyInfo.
    /// </summary>
    [XmlRoot("companyInfo", Namespace = "http://schemas.example/adaxes")]
    [Serializable]
    public class AdmO365TenantCompanyInfo : IAdmO365TenantCompanyInfo
    {
        private string city;
        private string country;
        private string countryLetterCode;
        private bool directorySynchronizationEnabled;
        private DateTime lastDirSyncTime;
        private string[] marketingNotificationEmails;
        private string organizationName;
        private string postalCode;
        private string preferredLanguage;
        private string state;
        private string street;
        private string[] technicalNotificationEmails;
        private string telephoneNumber;

        public AdmO365TenantCompanyInfo()
        { }

        /// <summary>
        /// Copies every field from any implementation of the interface; the email arrays go through
        /// their setters so they are cloned and normalized.
        /// </summary>
        public AdmO365TenantCompanyInfo(IAdmO365TenantCompanyInfo prototype)
        {
            if (prototype == null)
            {
                throw new ArgumentNullException("prototype");
            }

            this.city = prototype.City;
            this.country = prototype.Country;
            this.countryLetterCode = prototype.CountryLetterCode;
            this.directorySynchronizationEnabled = prototype.DirectorySynchronizationEnabled;
            this.lastDirSyncTime = prototype.LastDirSyncTime;
            this.MarketingNotificationEmails = prototype.MarketingNotificationEmails;
            this.organizationName = prototype.OrganizationName;
            this.postalCode = prototype.PostalCode;
            this.preferredLanguage = prototype.PreferredLanguage;
            this.state = prototype.State;
            this.street = prototype.Street;
            this.TechnicalNotificationEmails = prototype.TechnicalNotificationEmails;
            this.telephoneNumber = prototype.TelephoneNumber;
        }

        [XmlAttribute("city")]
        public string City
        {
            get { return this.city; }
            set { this.city = value; }
        }

        [XmlAttribute("country")]
        public string Country
        {
            get { return this.country; }
            set { this.country = value; }
        }

        [XmlAttribute("countryLetterCode")]
        public string CountryLetterCode
        {
            get { return this.countryLetterCode; }
            set { this.countryLetterCode = value; }
        }

        [XmlAttribute("directorySynchronizationEnabled")]
        public bool DirectorySynchronizationEnabled
        {
            get { return this.directorySynchronizationEnabled; }
            set { this.directorySynchronizationEnabled = value; }
        }

        [XmlAttribute("lastDirSyncTime")]
        public DateTime LastDirSyncTime
        {
            get { return this.lastDirSyncTime; }
            set { this.lastDirSyncTime = value; }
        }

        /// <summary>
        /// Repeated XML element, one per address, with no wrapper element; an empty list writes no
        /// elements at all.
        /// </summary>
        [XmlElement("marketingNotificationEmail", Namespace = "http://schemas.example/adaxes")]
        public string[] MarketingNotificationEmails
        {
            get
            {
                // Returns a copy, so callers cannot change the stored array; a null field reads as
                // an empty array, never as null.
                return (this.marketingNotificationEmails == null) ? Array.Empty<string>() : (string[])this.marketingNotificationEmails.Clone();
            }

            set
            {
                // Null and empty are both stored as null, so AreEqual treats "no addresses" the
                // same whichever way it was set.
                if (value == null || value.Length == 0)
                {
                    this.marketingNotificationEmails = null;
                }
                else
                {
                    // Keeps a private copy so later changes to the caller's array do not reach
                    // this object.
                    this.marketingNotificationEmails = (string[])value.Clone();
                }
            }
        }

        [XmlAttribute("organizationName")]
        public string OrganizationName
        {
            get { return this.organizationName; }
            set { this.organizationName = value; }
        }

        [XmlAttribute("postalCode")]
        public string PostalCode
        {
            get { return this.postalCode; }
            set { this.postalCode = value; }
        }

        [XmlAttribute("preferredLanguage")]
        public string PreferredLanguage
        {
            get { return this.preferredLanguage; }
            set { this.preferredLanguage = value; }
        }

        [XmlAttribute("state")]
        public string State
        {
            get { return this.state; }
            set { this.state = value; }
        }

        [XmlAttribute("street")]
        public string Street
        {
            get { return this.street; }
            set { this.street = value; }
        }

        [XmlElement("technicalNotificationEmail", Namespace = "http://schemas.example/adaxes")]
        public string[] TechnicalNotificationEmails
        {
            get
            {
                return (this.technicalNotificationEmails == null) ? Array.Empty<string>() : (string[])this.technicalNotificationEmails.Clone();
            }

            set
            {
                if (value == null || value.Length == 0)
                {
                    this.technicalNotificationEmails = null;
                }
                else
                {
                    this.technicalNotificationEmails = (string[])value.Clone();
                }
            }
        }

        [XmlAttribute("telephoneNumber")]
        public string TelephoneNumber
        {
            get { return this.telephoneNumber; }
            set { this.telephoneNumber = value; }
        }

        /// <summary>
        /// Field-by-field comparison with ordinal, case-sensitive string matching; two nulls are
        /// equal, and one null against an object is unequal.
        /// </summary>
        public static bool AreEqual(AdmO365TenantCompanyInfo x, AdmO365TenantCompanyInfo y)
        {
            if (object.ReferenceEquals(x, y))
            {
                return true;
            }
            else if (x == null)
            {
                return false;
            }
            else if (y == null)
            {
                return false;
            }
            else
            {
                return
                    string.Equals(x.city, y.city, StringComparison.Ordinal) &&
                    string.Equals(x.country, y.country, StringComparison.Ordinal) &&
                    string.Equals(x.countryLetterCode, y.countryLetterCode, StringComparison.Ordinal) &&
                    x.directorySynchronizationEnabled == y.directorySynchronizationEnabled &&
                    x.lastDirSyncTime == y.lastDirSyncTime &&
                    AreArrayOfStringsEqual(x.marketingNotificationEmails, y.marketingNotificationEmails) &&
                    string.Equals(x.organizationName, y.organizationName, StringComparison.Ordinal) &&
                    string.Equals(x.postalCode, y.postalCode, StringComparison.Ordinal) &&
                    string.Equals(x.preferredLanguage, y.preferredLanguage, StringComparison.Ordinal) &&
                    string.Equals(x.state, y.state, StringComparison.Ordinal) &&
                    string.Equals(x.street, y.street, StringComparison.Ordinal) &&
                    AreArrayOfStringsEqual(x.technicalNotificationEmails, y.technicalNotificationEmails) &&
                    string.Equals(x.telephoneNumber, y.telephoneNumber, StringComparison.Ordinal);
            }
        }

        /// <summary>
        /// Order matters: the arrays {"a","b"} and {"b","a"} compare as different.
        /// </summary>
        private static bool AreArrayOfStringsEqual(string[] x, string[] y)
        {
            if (object.ReferenceEquals(x, y))
            {
                return true;
            }
            else if (x == null)
            {
                return false;
            }
            else if (y == null)
            {
                return false;
            }
            else
            {
                return x.AsSpan().SequenceEqual(y);
            }
        }
    }
}
