/*
 * Task that also offers an awaitable ExecuteAsync.
 */
using System.Threading.Tasks;

namespace Daldalio.Adaxes.Utils;

public interface ITaskAsync : ITask
{
	System.Threading.Tasks.Task ExecuteAsync();
}
