/*
 * Supplies the base task manager client with what scheduled tasks need: the ScheduledTasks
 * container as the search base, a subtree scope, and a filter for adm-ScheduledTask objects whose
 * adm-Enabled is not false. Each object found is wrapped in a ScheduledTaskExecutionTask, and one
 * shared instance is exposed.
 */
using System;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.CommandPipeline;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.ScheduledTasks;
using Daldalio.Adaxes.Utils;
using backend = Daldalio.Adaxes.Backend;

namespace Daldalio.Adaxes.ScheduledTasks
{
	public class ScheduledTasksTaskManagerClient :
		ScheduledTasksTaskManagerClientBase
	{
		protected override AdsPath SearchTasksBaseObjectPath
		{
			get
			{
				return backend::BackendInfo.GetContainerPath(
					"ScheduledTasks");
			}
		}

		protected override Criteria TaskSearchCriteria
		{
			get
			{
				// A new Criteria object is built on each read.
				return new Criteria()
					.AddType("adm-ScheduledTask",
					new SimpleCriteriaItem
					{
						Property = "adm-Enabled",
						Operator = "ne",
						Values = { false }
					});
			}
		}

		protected override ADS_SCOPEENUM SearchTasksScope
		{
			get
			{
				return ADS_SCOPEENUM.ADS_SCOPE_SUBTREE;
			}
		}

		protected override CrossServiceSyncTask CreateTask(IAdmObject admObject)
		{
			if (admObject == null)
			{
				throw new ArgumentNullException("admObject");
			}
			return new ScheduledTaskExecutionTask(admObject);
		}

		/// <summary>
		/// Nothing extra is done after a run, because ScheduledTaskExecutionTask records its own
		/// run times and reports its own execution.
		/// </summary>
		protected override void NotifyTaskIsExecuted(CrossServiceSyncTask task)
		{
		}

		public static ScheduledTasksTaskManagerClient Instance
		{
			get
			{
				return instance;
			}
		}

		/// <summary>
		/// This single instance is the one ScheduledTasksCommandProcessor.Init registers with the
		/// task manager.
		/// </summary>
		private static readonly ScheduledTasksTaskManagerClient instance =
			new ScheduledTasksTaskManagerClient();
	}
}
