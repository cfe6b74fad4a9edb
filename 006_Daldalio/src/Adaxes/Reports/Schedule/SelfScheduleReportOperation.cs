/*
 * Pipelined operation that schedules or unschedules a report for the parent object by turning a
 * SelfScheduleReportAction into a client command. When unscheduling, it keeps the count returned
 * in the command's result.
 */
using System;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.CommandPipeline;
using Daldalio.Adaxes.CommandPipeline.Actions;
using ReportsSchedule = Daldalio.Adaxes.Interop.Adsi.Reports.Schedule;

namespace Daldalio.Adaxes.Reports.Schedule
{
	internal sealed class SelfScheduleReportOperation : PipelinedObjectOperation
	{
		#region Fields

		private readonly bool unschedule;
		private readonly ReportsSchedule.IAdmScheduledReportData scheduleData;
		/// <summary>
		/// Stays -1 for scheduling operations, and for unscheduling until the command's result is
		/// processed.
		/// </summary>
		private int unscheduledCount = -1;

		#endregion

		#region Constructors

		private SelfScheduleReportOperation(AdmObjectPipelined parentObject, bool unschedule,
			ReportsSchedule.IAdmScheduledReportData scheduleData)
			: base(parentObject)
		{
			this.unschedule = unschedule;
			this.scheduleData = scheduleData;
		}
		#endregion

		#region Properties

		public int UnscheduledCount
		{
			get { return unscheduledCount; }
		}
		#endregion

		#region Factory methods
		/// <summary>
		/// The two factory methods differ only in the unschedule flag they pass to the private
		/// constructor.
		/// </summary>
		public static SelfScheduleReportOperation CreateScheduleOperation(AdmObjectPipelined parentObject,
			ReportsSchedule.IAdmScheduledReportData scheduleData)
		{
			return new SelfScheduleReportOperation(parentObject, false, scheduleData);
		}

		public static SelfScheduleReportOperation CreateUnscheduleOperation(AdmObjectPipelined parentObject,
			ReportsSchedule.IAdmScheduledReportData scheduleData)
		{
			return new SelfScheduleReportOperation(parentObject, true, scheduleData);
		}
		#endregion

		protected override string BuildOperationNameWithoutCommand()
		{
			return BuildOperationName(CreateCommand(false));
		}

		protected override ICommand CreateCommand(bool resolveValueRefs)
		{
			// The action is built with the parent object's client context and sent as a client
			// command against the non-pipelined object.
			var actionResult = new SelfScheduleReportAction(this.ParentObject.ObjectInfo.ClientContext, false)
			{
				Unschedule = unschedule,
				ScheduleData = this.scheduleData,
			};

			return actionResult.ToCommand(ParentObject.NonPipelinedObject,
				CommandSender.Client, ParentObject.ObjectInfo.ClientContext);
		}

		protected override void ProcessResult(ICommand command)
		{
			if (command == null)
				throw new ArgumentNullException("command");

			// The result is cast directly to int, so an unscheduling command has to return an
			// integer result.
			if (this.unschedule)
				this.unscheduledCount = (int)command.Result;
		}
	}
}
