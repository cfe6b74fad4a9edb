using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Interop.Adsi.CloudServices.Office365;
using Daldalio.Adaxes.Web.Utils;

namespace Daldalio.Adaxes.Web.ManageDirectory.Controls.O365
{
    /// <summary>
    /// Contains data about O365 properties of target object. It is used by
    /// O365-related UI elements to show O365 properties and to send properties to
    /// server from client. Instance of this class is created from interop class
    /// IAdmO365Account by CallbackRequestHandler for passing 
    /// object data to client and then is passed to CallbackRequestHandler as ASP AJAX JSON
    /// object.
    /// </summary>
    public class O365Properties
    {
        /// <summary>
        /// Locations stay null when the account has no location set.
        /// </summary>
        private string objectId;
        private string locationName;
        private string locationDisplayName;
        private bool signInBlocked;
        private List<O365LicenseInfo> licenses;
        private bool creatingNewAccount;

        public O365Properties()
        {
        }

        /// <summary>
        /// Creates instance and initializes it with passed O365 properties.
        /// </summary>
        public O365Properties(IAdmO365AccountProperties properties)
        {
            if (properties == null)
            {
                throw new ArgumentNullException("properties");
            }

            objectId = properties.ObjectId;
            if (!string.IsNullOrEmpty(properties.Location))
            {
                // LocationName keeps the code that is sent back on save. LocationDisplayName falls
                // back to the code when no country name is found, e.g. an unknown code is shown as
                // is.
                locationName = properties.Location;
                // Location uses a two-letter code, but the used modal window requires
                // that locations are identified with their full name,
                // so look for a CountryDisplayNameRetriever for this resolution.
                string countryDisplayName = CountryDisplayNameRetriever.Instance.GetDisplayName(properties.Location);
                if (!string.IsNullOrEmpty(countryDisplayName))
                {
                    locationDisplayName = countryDisplayName;
                }
                else
                {
                    locationDisplayName = properties.Location;
                }
            }
            signInBlocked = properties.SignInBlocked;

            foreach (IAdmO365License license in properties.Licenses)
            {
                // Goes through the Licenses property so the list is created on first use.
                Licenses.Add(new O365LicenseInfo(license));
            }
        }

        public string ObjectId
        {
            get { return objectId; }
            set { objectId = value; }
        } 

        public string LocationName
        {
            get { return locationName; }
            set { locationName = value; }
        }

        public string LocationDisplayName
        {
            get { return locationDisplayName; }
            set { locationDisplayName = value; }
        }

        public bool SignInBlocked
        {
            get { return signInBlocked; }
            set { signInBlocked = value; }
        }

        /// <summary>
        /// Never returns null: the list is created lazily, even after null is set or the JSON omits
        /// it.
        /// </summary>
        public List<O365LicenseInfo> Licenses
        {
            get
            {
                if (licenses == null)
                {
                    licenses = new List<O365LicenseInfo>();
                }
                return licenses;
            }
            set { licenses = value; }
        }

        public bool CreatingNewAccount
        {
            get { return creatingNewAccount; }
            set { creatingNewAccount = value; }
        }

        /// <summary>
        /// Searches the license with specified part number. Case insensitive.
        /// </summary>
        /// <param name="skuPartNumber">Part number to seach for.</param>
        public O365LicenseInfo GetLicenseInfo(string skuPartNumber)
        {
            O365LicenseInfo found = null;
            foreach (O365LicenseInfo licenseInfo in Licenses)
            {
                if (StringComparer.OrdinalIgnoreCase.Equals(licenseInfo.SkuPartNumber, skuPartNumber))
                {
                    found = licenseInfo;
                    break;
                }
            }
            return found;
        }
    }
}
