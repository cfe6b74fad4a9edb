/*
 * Lists where a recipient lives, numbered explicitly; None is 0, the default for an unset field.
 */
using System.Diagnostics.CodeAnalysis;
namespace Daldalio.Adaxes.Web.Core.Directory.Exchange
{
 [SuppressMessage("Microsoft.Naming", "CA1712:DoNotPrefixEnumValuesWithTypeName")]
 public enum ExchangeRecipientLocation
    {
        None = 0,
        OnPremise = 1,
        ExchangeOnline = 2,
        External = 3,
    }
}
