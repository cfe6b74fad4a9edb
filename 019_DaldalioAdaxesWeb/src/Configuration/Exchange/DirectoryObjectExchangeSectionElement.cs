/*
 * A directory object section element read under the name exchangeSection. It adds two settings:
 * whether the edit button is shown, and a nested element grouping the switches for the Exchange
 * property groups.
 */
using System.Configuration;
using Daldalio.Adaxes.Web.Configuration.ManageDirectory;

namespace Daldalio.Adaxes.Web.Configuration.Exchange
{
    public class DirectoryObjectExchangeSectionElement : DirectoryObjectSectionElement
    {
        public override string ElementName
        {
            get
            {
                return "exchangeSection";
            }
        }

        /// <summary>
        /// The default of true keeps the edit button visible unless the attribute explicitly says
        /// false.
        /// </summary>
        [ConfigurationProperty("showEditButton", DefaultValue = true)]
        public bool ShowEditButton
        {
            get
            {
                return (bool)this["showEditButton"];
            }

            set
            {
                this["showEditButton"] = value;
            }
        }

        /// <summary>
        /// As a nested configuration element, it is available with its declared defaults even when
        /// the file leaves it out.
        /// </summary>
        [ConfigurationProperty("exchangeProperties")]
        public ExchangePropertiesElement ExchangeProperties
        {
            get
            {
                return (ExchangePropertiesElement)this["exchangeProperties"];
            }

            set
            {
                this["exchangeProperties"] = value;
            }
        }
    }
}
