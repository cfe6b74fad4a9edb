/*
 * Pairs a scheduled task's id and display name with its recurrence pattern. JsonIgnore keeps
 * Recurrence readable in code but leaves it out of Newtonsoft.Json output, so serialized tasks
 * carry only Id and DisplayName.
 */
using Newtonsoft.Json;
using Daldalio.Adaxes.Interop.Adsi.ScheduledTasks;
using Daldalio.Adaxes.Utils;
namespace Daldalio.Adaxes.Web.Common.ScheduledReports
{
	public class ScheduledTask
	{
		private string id;

		private string displayName;

		private ADM_RECURRENCEPATTERNTYPE_ENUM recurrence;

		public string Id => id;

		public string DisplayName => displayName;

		[JsonIgnore]
		public ADM_RECURRENCEPATTERNTYPE_ENUM Recurrence => recurrence;

		public ScheduledTask(string id, string displayName, ADM_RECURRENCEPATTERNTYPE_ENUM recurrence)
		{
			// Both strings must be non-empty before any field is set; recurrence is an enum value
			// and gets no check.
			ExceptionHelper.ThrowIfNullOrEmpty(id, "id");
			ExceptionHelper.ThrowIfNullOrEmpty(displayName, "displayName");
			this.id = id;
			this.displayName = displayName;
			this.recurrence = recurrence;
		}
	}
}
