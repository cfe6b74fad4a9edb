/*
 * Asynchronous waits, either of a fixed length or of a random length bounded by maxDelay.
 */
using System.Threading.Tasks;

namespace Daldalio.Adaxes.Web.Common.Utils
{
    public interface IDelayer
    {
        Task RandomDelay(int maxDelay);

        Task Delay(int delay);
    }
}
