/*
 * Declares running a scheduled task by its ID on behalf of a command sender.
 */
using Daldalio.Adaxes.CommandPipeline;

namespace Daldalio.Adaxes.Adsi
{
    interface IScheduledTaskExecutor
    {
        void ExecuteScheduledTask(string scheduledTaskId, CommandSender sender);
    }
}
