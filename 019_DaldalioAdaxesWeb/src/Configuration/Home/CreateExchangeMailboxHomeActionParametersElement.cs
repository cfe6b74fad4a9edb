using System;
using System.Configuration;
using Daldalio.Adaxes.Web.Configuration.Exchange;

namespace Daldalio.Adaxes.Web.Configuration.Home
{
    /// <summary>
    /// The <see cref="ConfigurationElement"/> that configures the parameters that are used
    /// for Exchange Mailbox creation.
    /// </summary>
    public class CreateExchangeMailboxHomeActionParametersElement
        : CreateMailboxParametersElement
    {
        /// <summary>
        /// The XML attribute is named default, not useDefault.
        /// </summary>
        private const string useDefaultPropName = "default";

        /// <summary>
        /// Gets or sets whether the parameters stored in this object should be used or 
        /// the default should. When set to true local settings are used and default overridden.
        /// </summary>
        [ConfigurationProperty(useDefaultPropName,
            IsRequired = false,
            DefaultValue = true)]
        public Boolean UseDefault
        {
            get
            {
                // Reads as true when the attribute is absent.
                return (Boolean)this[useDefaultPropName];
            }
            set
            {
                this[useDefaultPropName] = value;
            }
        }
    }
}
