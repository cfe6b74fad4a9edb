/*
 * Where an Exchange recipient is located; None is zero, the default value.
 */
namespace Daldalio.Adaxes.Web.Core.Directory.Search.Scopes.Filters
{
	public enum ExchangeRecipientLocationType
	{
		None = 0,
		OnPremise,
		Office365,
		External
	}
}
