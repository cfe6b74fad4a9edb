/*
 * Async delays, either fixed or random up to maxDelay.
 */
using System.Threading.Tasks;

namespace Daldalio.Adaxes.Web.Core.Utils
{
	public interface IDelayer
	{
		Task RandomDelay(int maxDelay);
		Task Delay(int delay);
	}
}
