/*
 * Finds scheduled report tasks by directory search and returns them as IReportScheduledTask
 * objects. Both public queries share one private search. Without an ID, it selects report
 * scheduled tasks whose adm-Enabled is not false. With an ID, it matches adm-ScheduledTaskID
 * without checking the enabled state, and the single-task query then rejects missing or disabled
 * tasks with a not-found exception. Each hit's distinguished name becomes a key that is resolved
 * through the context's directory object provider.
 */
using System;
using System.Threading.Tasks;

using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Reports;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using Daldalio.Adaxes.Web.Infrastructure.Common;
using Daldalio.Adaxes.Web.Infrastructure.Resources;

namespace Daldalio.Adaxes.Web.Infrastructure.AdaxesConfiguration.Reports
{
	/// <summary>
	/// Implements <see cref="IReportScheduledTaskQueries"/>.
	/// </summary>
	[ServiceRegistration(typeof(IReportScheduledTaskQueries))]
	public class ReportScheduledTaskQueries : BaseAdmTopAdapter<IAdmTop>, IReportScheduledTaskQueries
	{
		/// <inheritdoc/>
		public ReportScheduledTaskQueries(IAdmTop adaptee, AdmTopAdapterContext context)
			: base(adaptee, context)
		{ }


		/// <inheritdoc/>
		public Task<IReportScheduledTask[]> GetScheduledTasksAsync()
		{
			// No ID is given, so disabled tasks are filtered out by the search itself.
			return FindScheduledTasksAsync();
		}

		/// <inheritdoc/>
		public async Task<IReportScheduledTask> GetScheduledTaskAsync(Guid taskId)
		{
			IReportScheduledTask[] tasks = await FindScheduledTasksAsync(taskId);

			// A missing ID is reported as an exception, never as null.
			if (tasks.Length == 0)
			{
				throw new DirectoryObjectNotFoundException(Strings.ErrorScheduledTaskNotExist);
			}

			// The ID search does not filter on adm-Enabled, so a disabled task is found and then
			// rejected with the same exception type but a different message.
			if (tasks[0].Disabled)
			{
				throw new DirectoryObjectNotFoundException(Strings.ErrorScheduledTaskDisabled);
			}

			// If several entries share the ID, only the first one returned is used.
			return tasks[0];
		}


		private async Task<IReportScheduledTask[]> FindScheduledTasksAsync(Guid? taskId = null)
		{
			var searcher = GetAdapteeAs<IAdmDirectorySearcher>(null, false);

			CriteriaItem criteria;
			if (taskId.HasValue)
			{
				criteria = SimpleCriteriaItem.CreateEqual("adm-ScheduledTaskID", taskId.Value);
			}
			else
			{
				// Listing all tasks excludes those whose adm-Enabled is false.
				criteria = SimpleCriteriaItem.CreateNotEqual("adm-Enabled", false);
			}

			// Combining the criterion with the adm-ReportScheduledTask object type limits matches
			// to report scheduled tasks.
			searcher.Criteria = new Criteria(criteria, "adm-ReportScheduledTask");

			AdmSearchResult[] searchResults;
			// The iterator is disposed right after all results are fetched, before any result is
			// turned into a task object.
			using (IAdmSearchResultIterator iterator = searcher.ExecuteSearch())
			{
				searchResults = await iterator.FetchAllAsync();
			}

			var returnValue = new System.Collections.Generic.List<IReportScheduledTask>();
			foreach (AdmSearchResult result in searchResults)
			{
				// Results carry only a path, so each task is loaded separately by DN, which means
				// one provider lookup per hit.
				var key = new DNDirectoryObjectKey(result.AdsPath.DN);
				var task = Context.DirectoryObjectProvider.GetObject(key).As<IReportScheduledTask>();
				returnValue.Add(task);
			}

			return returnValue.ToArray();
		}
	}
}
