/*
 * Creates web client instances behind the IWebClient abstraction.
 */
namespace Daldalio.Adaxes.Utils;

internal interface IWebClientFactory
{
	IWebClient Create();
}
