/*
 * Pairs a UseSpecificTypes flag with an ExchangeEmailAddressTypes value; the class has no
 * behavior.
 */
namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Exchange
{
    public class ExchangeEmailAddressTypesSettingsDto {
        public bool UseSpecificTypes { get; set; }
        public ExchangeEmailAddressTypes SpecificTypes { get; set; }
    }
}
