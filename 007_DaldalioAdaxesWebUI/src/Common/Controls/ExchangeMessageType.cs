/*
 * Kinds of message the interface can show: information, warning or error.
 */
namespace Daldalio.Adaxes.Web.UI.Common.Controls
{
	public enum ExchangeMessageType
	{
		Information, Warning, Error
	}
}
