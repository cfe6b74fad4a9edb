/*
 * Chooses the concrete proxy address class to use for an ExchangeProxyAddress, based on its
 * AddressType value.
 */
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto.Properties;
using System;


namespace Daldalio.Adaxes.Web.Common.Utils.Json
{
    public class ExchangeEmailAddressConverter : AbstractClassConverter<ExchangeProxyAddress, ExchangeEmailAddressType>
    {
        /// <summary>
        /// Names the JSON property whose value selects the concrete type.
        /// </summary>
        protected override string PropertyName => "AddressType";

        /// <summary>
        /// SIP maps to the custom class and EUM to the UM class. SMTP, X500 and X400 share the
        /// plain class.
        /// </summary>
        protected override Type TryDetermineType(ExchangeEmailAddressType typeId)
        {
            switch (typeId)
            {
                case ExchangeEmailAddressType.Sip:
                    return typeof(ExchangeCustomProxyAddress);
                case ExchangeEmailAddressType.Eum:
                    return typeof(ExchangeUMProxyAddress);
                case ExchangeEmailAddressType.Smtp:
                case ExchangeEmailAddressType.X500:
                case ExchangeEmailAddressType.X400:
                    return typeof(ExchangePlainProxyAddress);
                // For any other address type, null is returned, so no concrete type is chosen.
                default:
                    return null;
            }
        }
    }
}
