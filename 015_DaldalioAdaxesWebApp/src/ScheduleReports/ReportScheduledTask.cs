/*
 * Holds scheduled-report data: ReportScheduledTask adds scheduling flags and a report data id to
 * the base scheduled task, and ReportScheduledTaskInfo packs a recurrence pattern and a display
 * name into one string and reads it back.
 */
using System;
using System.Globalization;
using System.Web;
using Daldalio.Adaxes.Interop.Adsi.ScheduledTasks;
using Daldalio.Adaxes.Web.Common.ScheduledReports;
using Daldalio.Adaxes.Web.Common.Utils;

namespace Daldalio.Adaxes.Web.App.ScheduleReports
{
	public class ReportScheduledTask : ScheduledTask
	{
		private readonly bool isScheduled;
		private readonly bool isSelfScheduled;
		private readonly bool allowForSelfScheduling;
		private readonly string reportDataId;

		public ReportScheduledTask(
			string id, string displayName, ADM_RECURRENCEPATTERNTYPE_ENUM recurrence, bool isScheduled, bool isSelfScheduled, bool allowForSelfScheduling, string reportDataId)
			: base(id, displayName, recurrence)
		{
			this.isScheduled = isScheduled;
			this.isSelfScheduled = isSelfScheduled;
			this.allowForSelfScheduling = allowForSelfScheduling;
			this.reportDataId = reportDataId;
		}

		public bool IsScheduled { get { return this.isScheduled; } }

		public bool IsSelfScheduled { get { return this.isSelfScheduled; } }

		public bool AllowForSelfScheduling { get { return this.allowForSelfScheduling; } }

		public string ReportDataId
		{
			get { return this.reportDataId; }
		}
	}

	public class ReportScheduledTaskInfo
	{
		private readonly ADM_RECURRENCEPATTERNTYPE_ENUM recurrence;
		private readonly string displayName;

		public ReportScheduledTaskInfo(ADM_RECURRENCEPATTERNTYPE_ENUM recurrence, string displayName)
		{
			this.recurrence = recurrence;
			this.displayName = displayName;
		}

		public ADM_RECURRENCEPATTERNTYPE_ENUM Recurrence
		{
			get
			{
				return this.recurrence;
			}
		}

		public string DisplayName
		{
			get
			{
				return this.displayName;
			}
		}

		public override string ToString()
		{
			// Writes the recurrence as its invariant integer before a colon, so value 2 with name
			// Weekly report gives "2:Weekly report".
			return string.Concat(((int)this.recurrence).ToString(CultureInfo.InvariantCulture), ":", this.displayName);
		}

		/// <summary>
		/// Reverses ToString by splitting at the first colon only, so "2:a:b" yields value 2 and
		/// name "a:b"; null or empty input returns null.
		/// </summary>
		public static ReportScheduledTaskInfo Parse(string taskInfo)
		{
			if (string.IsNullOrEmpty(taskInfo))
			{
				return null;
			}

			int idxOfColon = taskInfo.IndexOf(":", StringComparison.InvariantCulture);

			// Input without a colon makes Substring throw ArgumentOutOfRangeException, and a
			// non-integer prefix makes int.Parse throw FormatException; any parsed integer is cast
			// to the enum without a range check.
			int recurrenceVal = int.Parse(taskInfo.Substring(0, idxOfColon), CultureInfo.InvariantCulture);
			string displayName = taskInfo.Substring(idxOfColon + 1);

			return new ReportScheduledTaskInfo((ADM_RECURRENCEPATTERNTYPE_ENUM)recurrenceVal, displayName);
		}
	}
}
