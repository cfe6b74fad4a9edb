/*
 * Loads scheduled report task wrappers asynchronously, either all of them or a single one by its
 * task Guid.
 */
using System;
using System.Threading.Tasks;
using Daldalio.Adaxes.Web.Common.Directory;

namespace Daldalio.Adaxes.Web.Common.Reports
{
    public interface IReportScheduledTaskQueries
    {
        Task<IAdmReportScheduledTaskWrapper[]> GetScheduledTasksAsync();
        Task<IAdmReportScheduledTaskWrapper> GetScheduledTaskAsync(Guid taskId);
    }
}
