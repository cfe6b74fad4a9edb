/*
 * Adapts a scheduled report task from the directory interop layer to the web-facing task
 * interface. Its read-only properties forward to the wrapped task object. The current user's own
 * schedules are listed, added and removed through the task's self-service interface. Raw
 * scheduled-report data coming up from the interop layer is wrapped with the injected factory, and
 * wrappers passed back down must expose their raw object. Each self-service call is traced on
 * entry and on exit, and COM failures are traced and then rethrown as the exception produced by
 * the context's converter.
 */
using System;
using System.Collections.Generic;

using Daldalio.Adaxes.Interop.Adsi.BusinessRules;
using Daldalio.Adaxes.Interop.Adsi.Reports.Schedule;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Reports;
using Daldalio.Adaxes.Web.Core.Resources;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using Daldalio.Adaxes.Web.Infrastructure.Common;

namespace Daldalio.Adaxes.Web.Infrastructure.AdaxesConfiguration.Reports
{
	/// <summary>
	/// Implements <see cref="IReportScheduledTask"/>.
	/// </summary>
	[ServiceRegistration(typeof(IReportScheduledTask))]
	public class ReportScheduledTask : DirectoryObject<IAdmReportScheduledTask>, IReportScheduledTask
	{
		/// <summary>
		/// Turns a raw scheduled-report data object into an IScheduledReportData wrapper; used both
		/// for items returned by the server and for new data from CreateData.
		/// </summary>
		private readonly Func<IAdmScheduledReportData, IScheduledReportData> dataFactory;


		/// <inheritdoc/>
		public ReportScheduledTask(Interop.Adsi.IAdmTop admTop, AdmTopAdapterContext context,
			Func<IAdmScheduledReportData, IScheduledReportData> dataFactory)
			: base(admTop, context)
		{
			this.dataFactory = dataFactory;
		}


		/// <inheritdoc/>
		public bool AllowForSelfScheduling => Adaptee.AllowForSelfScheduling;

		/// <inheritdoc/>
		public Guid TaskId => new Guid(Adaptee.TaskID);

		/// <inheritdoc/>
		public string TaskName => Adaptee.TaskName;

		/// <inheritdoc/>
		public bool Disabled => Adaptee.Disabled;

		/// <inheritdoc/>
		public RecurrencePatternType RecurrenceType => (RecurrencePatternType)Adaptee.GetRecurrencePattern().RecurrenceType;


		/// <inheritdoc/>
		public IList<IScheduledReportData> GetReportsScheduledForCurrentUser()
		{
			Context.Logger.Trace(LogStrings.EnterMethodTemplate, "IAdmReportScheduledTaskSelfService.GetReportsScheduledForCurrentUser");
			IAdmScheduledReportData[] result;
			try
			{
				// The direct cast sits inside the try, but only COMException is caught, so a task
				// object without the self-service interface surfaces an InvalidCastException
				// unchanged.
				result = ((IAdmReportScheduledTaskSelfService)Adaptee).GetReportsScheduledForCurrentUser();
				Context.Logger.Trace(LogStrings.ExitMethodTemplate, "IAdmReportScheduledTaskSelfService.GetReportsScheduledForCurrentUser");
			}
			catch (System.Runtime.InteropServices.COMException e)
			{
				// The exit trace is written before rethrowing, so every enter trace is paired with
				// an exit trace, whether or not the call failed.
				Context.Logger.Trace(LogStrings.ExitMethodWithExceptionTemplate, "IAdmReportScheduledTaskSelfService.GetReportsScheduledForCurrentUser", e);
				throw Context.AdsiConvert.NormalizeException(e);
			}


			// Pre-sizes the list to the array length and keeps the server's order; an empty array
			// gives an empty list.
			var returnValue = new List<IScheduledReportData>(result.Length);
			foreach (IAdmScheduledReportData reportData in result)
			{
				returnValue.Add(dataFactory(reportData));
			}
			return returnValue;
		}

		/// <inheritdoc/>
		public IScheduledReportData CreateData()
		{
			// The wrapped object can be filled in and then passed to ScheduleForCurrentUser, which
			// unwraps it again.
			return dataFactory(Adaptee.CreateReportData());
		}

		/// <inheritdoc/>
		public void ScheduleForCurrentUser(IScheduledReportData data)
		{
			ExceptionHelper.ThrowIfNull(data, nameof(data));

			// Unlike GetReportsScheduledForCurrentUser, the self-service interface is obtained
			// through the base helper rather than a direct cast.
			var adaptee = GetAdapteeAs<IAdmReportScheduledTaskSelfService>(null, false);

			Context.Logger.Trace(LogStrings.EnterMethodTemplate, "IAdmReportScheduledTaskSelfService.ScheduleForCurrentUser");
			try
			{
				// The data must implement IRawAdapteeProvider over the raw data type; any other
				// IScheduledReportData implementation fails this cast with InvalidCastException,
				// which is not caught here.
				adaptee.ScheduleForCurrentUser(((IRawAdapteeProvider<IAdmScheduledReportData>)data).Adaptee);
				Context.Logger.Trace(LogStrings.ExitMethodTemplate, "IAdmReportScheduledTaskSelfService.ScheduleForCurrentUser");
			}
			catch (System.Runtime.InteropServices.COMException e)
			{
				Context.Logger.Trace(LogStrings.ExitMethodWithExceptionTemplate, "IAdmReportScheduledTaskSelfService.ScheduleForCurrentUser", e);
				throw Context.AdsiConvert.NormalizeException(e);
			}
		}

		/// <inheritdoc/>
		public void UnscheduleForCurrentUser(IScheduledReportData data)
		{
			ExceptionHelper.ThrowIfNull(data, nameof(data));

			var adaptee = GetAdapteeAs<IAdmReportScheduledTaskSelfService>(null, false);

			Context.Logger.Trace(LogStrings.EnterMethodTemplate, "IAdmReportScheduledTaskSelfService.UnscheduleForCurrentUser");
			try
			{
				// Mirrors ScheduleForCurrentUser: same null check, same unwrapping cast, same
				// tracing and same COM exception conversion.
				adaptee.UnscheduleForCurrentUser(((IRawAdapteeProvider<IAdmScheduledReportData>)data).Adaptee);
				Context.Logger.Trace(LogStrings.ExitMethodTemplate, "IAdmReportScheduledTaskSelfService.UnscheduleForCurrentUser");
			}
			catch (System.Runtime.InteropServices.COMException e)
			{
				Context.Logger.Trace(LogStrings.ExitMethodWithExceptionTemplate, "IAdmReportScheduledTaskSelfService.UnscheduleForCurrentUser", e);
				throw Context.AdsiConvert.NormalizeException(e);
			}
		}
	}
}
