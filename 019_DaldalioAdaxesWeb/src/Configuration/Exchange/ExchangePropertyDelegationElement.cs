/*
 * Three switches for the delegation permissions: send as, send on behalf of, and full access.
 */
using System.Configuration;

namespace Daldalio.Adaxes.Web.Configuration.Exchange
{
    public class ExchangePropertyDelegationElement : ConfigurationElement
    {
        /// <summary>
        /// All three default to true, so a missing attribute keeps that permission enabled; the
        /// file needs an explicit false to turn one off.
        /// </summary>
        [ConfigurationProperty("sendAsEnabled", DefaultValue = true)]
        public bool SendAsEnabled
        {
            get
            {
                return (bool)this["sendAsEnabled"];
            }
            set
            {
                this["sendAsEnabled"] = value;
            }
        }

        [ConfigurationProperty("sendOnBehalfOfEnabled", DefaultValue = true)]
        public bool SendOnBehalfOfEnabled
        {
            get
            {
                return (bool)this["sendOnBehalfOfEnabled"];
            }
            set
            {
                this["sendOnBehalfOfEnabled"] = value;
            }
        }

        [ConfigurationProperty("fullAccessEnabled", DefaultValue = true)]
        public bool FullAccessEnabled
        {
            get
            {
                return (bool)this["fullAccessEnabled"];
            }
            set
            {
                this["fullAccessEnabled"] = value;
            }
        }
    }
}
