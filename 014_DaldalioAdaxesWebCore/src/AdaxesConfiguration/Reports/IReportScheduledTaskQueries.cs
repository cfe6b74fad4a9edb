/*
 * Asynchronously fetches all scheduled report tasks or a single task by its GUID.
 */
using System;
using System.Threading.Tasks;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Reports
{
	public interface IReportScheduledTaskQueries
	{
		Task<IReportScheduledTask[]> GetScheduledTasksAsync();
		Task<IReportScheduledTask> GetScheduledTaskAsync(Guid taskId);
	}
}
