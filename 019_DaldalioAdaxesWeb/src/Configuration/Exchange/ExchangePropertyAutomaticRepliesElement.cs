/*
 * Three switches for the parts of the automatic replies settings: the time period, and replies
 * inside and outside the organisation.
 */
using System.Configuration;

namespace Daldalio.Adaxes.Web.Configuration.Exchange
{
    public class ExchangePropertyAutomaticRepliesElement : ConfigurationElement
    {
        /// <summary>
        /// Each of the three defaults to true, so an omitted attribute leaves that part enabled and
        /// only an explicit false turns it off.
        /// </summary>
        [ConfigurationProperty("timePeriodEnabled", DefaultValue = true)]
        public bool TimePeriodEnabled 
        {
            get 
            {
                return (bool)this["timePeriodEnabled"];
            }
            set 
            {
                this["timePeriodEnabled"] = value;
            } 
        }

        /// <summary>
        /// The attribute names use the spelling Organisation, and the file must match it exactly.
        /// </summary>
        [ConfigurationProperty("insideMyOrganisationEnabled", DefaultValue = true)]
        public bool InsideMyOrganisationEnabled
        {
            get
            {
                return (bool)this["insideMyOrganisationEnabled"];
            }
            set
            {
                this["insideMyOrganisationEnabled"] = value;
            }
        }

        [ConfigurationProperty("outsideMyOrganisationEnabled", DefaultValue = true)]
        public bool OutsideMyOrganisationEnabled
        {
            get
            {
                return (bool)this["outsideMyOrganisationEnabled"];
            }
            set
            {
                this["outsideMyOrganisationEnabled"] = value;
            }
        }
    }
}
