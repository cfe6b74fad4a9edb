using System;
using System.Collections.ObjectModel;

namespace Daldalio.Adaxes.Web.Common.Configuration.O365
{
    /// <summary>
    /// Provides settings for a specific Office 365 SKU.
    /// </summary>
    [Serializable]
    public class O365SkuSettings
    {
        /// <summary>
        /// A SKU always has a non-empty part number and a non-null list of services.
        /// </summary>
        private readonly string skuPartNumber;
        private ReadOnlyCollection<O365ServiceSettings> services;


        /// <summary>
        /// Creates an O365 SKU settings instance.
        /// </summary>
        /// <param name="skuPartNumber">The O365 SKU name.</param>
        /// <param name="services">An array containing O365 service settings.</param>
        public O365SkuSettings(string skuPartNumber, O365ServiceSettings[] services)
        {
            // Empty part numbers are rejected just like null.
            if(string.IsNullOrEmpty(skuPartNumber) )
            {
                throw new ArgumentNullException( "skuPartNumber" );
            }

            // Unlike the other settings classes, a null services array is an error here and is not
            // turned into an empty list. An empty array is allowed.
            if(services == null )
            {
                throw new ArgumentNullException( "services" );
            }

            this.skuPartNumber = skuPartNumber;
            // The array is wrapped, not copied.
            this.services = new ReadOnlyCollection<O365ServiceSettings>( services );
        }


        /// <summary>
        /// Returns the Office 365 SKU name.
        /// </summary>
        public string SkuPartNumber
        {
            get
            {
                return this.skuPartNumber;
            }
        }


        /// <summary>
        /// Returns an array containing O365 service settings.
        /// </summary>
        public ReadOnlyCollection<O365ServiceSettings> Services
        {
            get
            {
                return this.services;
            }
        }
    }
}
