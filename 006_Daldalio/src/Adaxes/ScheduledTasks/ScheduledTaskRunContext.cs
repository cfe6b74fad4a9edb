/*
 * Marks one run of a scheduled task in the directory. The constructor writes the start time,
 * clears the finish time and resets the current culture to the default. Dispose first disposes
 * that culture context. It then writes the finish time only if the stored start time still equals
 * this run's start, so a run that began later keeps its own record.
 */
using System;
using CORE = Daldalio.Adaxes.Adsi;
using LAPS = Daldalio.Adaxes.Interop.Adsi.DataTypes;

namespace Daldalio.Adaxes.ScheduledTasks
{
	internal sealed class ScheduledTaskRunContext : IDisposable
	{

		public ScheduledTaskRunContext(Interop.Adsi.ScheduledTasks.IAdmScheduledTask scheduledTask)
		{
			this.scheduledTask = scheduledTask;
			LAPS.IADsLargeInteger startTime = CORE.Utils.AdsiConvert.ToAdsLargeInteger(
				DateTime.Now);
			// The start is kept as an Int64 so that Dispose can compare it exactly with the value
			// read back from the directory.
			startTimestamp = CORE.AdsLargeInteger.ToInt64(startTime);

			Interop.Adsi.IADs scheduledTaskObject = (Interop.Adsi.IADs)this.scheduledTask;
			scheduledTaskObject.Put("adm-ScheduledTaskLastStartDateTime", startTime);
			scheduledTaskObject.Put("adm-ScheduledTaskLastFinishDateTime", null);

			Interop.Adsi.IAdmTop admObject = (Interop.Adsi.IAdmTop)this.scheduledTask;
			// Both attributes are committed in one call, so the new start and the cleared finish
			// are saved together.
			admObject.SetInfoEx(new object[] { "adm-ScheduledTaskLastStartDateTime",
				"adm-ScheduledTaskLastFinishDateTime" });

			currentCultureContext = Utils.ChangeCurrentCultureContext.ResetToDefault();
		}

		public void Dispose()
		{
			// The culture context is disposed first, so it is released even if the directory work
			// below throws.
			currentCultureContext.Dispose();

			try
			{
				Interop.Adsi.IADs scheduledTaskObject = (Interop.Adsi.IADs)this.scheduledTask;
				// The start time is reloaded so that changes other runs made after the constructor
				// are seen.
				scheduledTaskObject.GetInfoEx(
					new object[] { "adm-ScheduledTaskLastStartDateTime" }, 0);

				LAPS.IADsLargeInteger lastStartTime = CORE.Utils.AdsiHelper
					.GetAttributeValue<LAPS.IADsLargeInteger>((CORE.IAdmObject)this.scheduledTask,
					"adm-ScheduledTaskLastStartDateTime", null, false);
				// For example, if this run stored T1 and a later run stored T2, then T2 is not T1
				// and this run writes no finish time.
				if (lastStartTime != null
					&& startTimestamp == CORE.AdsLargeInteger.ToInt64(lastStartTime))
				{
					scheduledTaskObject.Put("adm-ScheduledTaskLastFinishDateTime",
						CORE.Utils.AdsiConvert.ToAdsLargeInteger(DateTime.Now));
					Interop.Adsi.IAdmTop admObject = (Interop.Adsi.IAdmTop)this.scheduledTask;
					admObject.SetInfoEx(new object[] { "adm-ScheduledTaskLastFinishDateTime" });
				}
			}
			catch (System.Runtime.InteropServices.COMException e)
				when (e.HResult == Interop.ComHresult.FromWin32(8240 //ERROR_DS_NO_SUCH_OBJECT
					))
			{
			}
		}

		public DateTime StartDate
		{
			get
			{
				// This converts the stored Int64 start back to a DateTime, which the execution
				// task compares with the task's abort time.
				return CORE.Utils.AdsiConvert.ToDateTime(startTimestamp);
			}
		}

		private readonly Interop.Adsi.ScheduledTasks.IAdmScheduledTask scheduledTask;
		private readonly IDisposable currentCultureContext;
		private readonly long startTimestamp;
	}

	// class ScheduledTaskRunContext
}
