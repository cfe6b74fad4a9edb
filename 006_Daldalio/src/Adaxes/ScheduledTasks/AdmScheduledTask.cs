using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.PropertyHandlers;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Adsi.Metadata;
using Daldalio.Adaxes.BusinessRules;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Interop.Adsi.DataTypes;
using Daldalio.Adaxes.Interop.Adsi.Logging;
using Daldalio.Adaxes.Interop.Adsi.ScheduledTasks;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Logging;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.ScheduledTasks
{
	/// <summary>
	/// Implements the <see cref="IAdmScheduledTask"/> COM interface.
	/// </summary>
	[DirectoryObjectType("adm-ScheduledTask", Extending = "adm-ScheduledTaskExtendingObject")]
	public class AdmScheduledTask : AdmBusinessRule, IAdmScheduledTask, IActionLogAwareObject
	{
		/// <summary>
		/// Gets an "adm-ScheduledTask" metadata for this class.
		/// </summary>
		public override AdmObjectTypeInfo ObjectTypeInfo => objectTypeInfo;

		private static readonly AdmObjectTypeInfo objectTypeInfo = new AdmObjectTypeInfo(typeof(AdmScheduledTaskPipelined), typeof(IAdmScheduledTask));

		private static readonly CustomPropertyHandlerCollection customPropertyHandlers = new CustomPropertyHandlerCollection(new CustomPropertyHandler[]
		{
			new AdmLogCustomPropertyHandler("adm-ActionLog", "adm-ActionLogInfo"),
			new AdmScheduledTaskRunNowPropertyHandler()
		});

		/// <summary>
		/// Initializes an instance of the <see cref="AdmScheduledTask"/> class.
		/// </summary>
		public AdmScheduledTask() : base()
		{
		}

		public AdmScheduledTask(AdmObjectInfo objectInfo, AdmSearchResult entry) : base(objectInfo, entry)
		{
		}
		#region "Get Properties"

		/// <summary>
		/// Gets the name of the task.
		/// Read only.
		/// </summary>
		public string TaskName => new Rdn(Name).Value;

		/// <summary>
		/// Gets an adm-ScheduledTaskID attribute for the task.
		/// Read only.
		/// </summary>
		public string TaskID
		{
			get
			{
				// The attribute holds raw GUID bytes; "B" formats them in braces, for example
				// {00000000-0000-0000-0000-000000000000}.
				var taskId = new Guid((byte[])Get("adm-ScheduledTaskID"));
				return taskId.ToString("B");
			}
		}
		#endregion

		#region "Main Properties"

		/// <summary>
		/// Gets or sets whether the task is deleted after execution.
		/// </summary>
		public bool DeleteTaskAfterExecution
		{
			get
			{
				return (bool)Get("adm-ScheduleDeleteTaskAfterExecution");
			}
			set
			{
				Put("adm-ScheduleDeleteTaskAfterExecution", value);
			}
		}

		/// <summary>
		/// The DNS host name of the service to which this task is assigned.
		/// </summary>
		public string OwnerServiceDnsHostName
		{
			get
			{
				return AdmScheduledTaskHelper.GetOwnerServiceDnsHostName(this);
			}
			set
			{
				AdmScheduledTaskHelper.SetOwnerServiceDnsHostName(this, value);
			}
		}

		/// <summary>
		/// Gets or sets whether this task is assigned to the service permanently, or assigned only once.
		/// </summary>
		public bool IsOwnerServicePermanent
		{
			get
			{
				return AdmScheduledTaskHelper.GetIsOwnerServicePermanent(this);
			}
			set
			{
				AdmScheduledTaskHelper.SetIsOwnerServicePermanent(this, value);
			}
		}

		/// <summary>
		/// Gets the date and time of the last execution of this task.
		/// </summary>
		public DateTime LastRunStartDateTime
		{
			get
			{
				return AdmScheduledTaskHelper.GetLastRunStartDateTime(this);
			}
		}

		/// <summary>
		/// Gets the date and time of finishing of the last execution of this task.
		/// </summary>
		public DateTime LastRunFinishDateTime
		{
			get
			{
				return AdmScheduledTaskHelper.GetLastRunFinishDateTime(this);
			}
		}
		#endregion

		#region "Methods"

		/// <summary>
		/// Get the activity log object.
		/// 
		/// The returned object represents the activity log of this task.
		/// </summary>
		public IAdmActionLog GetActionLog()
		{
			return AdmScheduledTaskHelper.GetActivityLog(this);
		}

		/// <summary>
		/// Returns the current recurrence pattern information.
		/// </summary>
		public IAdmRecurrencePattern GetRecurrencePattern()
		{
			return AdmScheduledTaskHelper.GetRecurrencePattern(this);
		}

		/// <summary>
		/// Sets the recurrence pattern of this task.
		/// </summary>
		public void SetRecurrencePattern(IAdmRecurrencePattern recurrencePatternArg)
		{
			AdmScheduledTaskHelper.SetRecurrencePattern(this, recurrencePatternArg);
		}

		/// <summary>
		/// Runs this task immediately, regardless of its schedule.
		/// </summary>
		public void RunNow()
		{
			AdmScheduledTaskHelper.RunNow(this);
		}

		/// <summary>
		/// Initiates abortion of the current execution of this task.
		/// </summary>
		public void Abort()
		{
			AdmScheduledTaskHelper.Abort(this);
		}
		#endregion

		#region IActionLogAwareObject

		IAdmActionLog IActionLogAwareObject.GetActionLog()
		{
			return GetActionLog();
		}
		#endregion

		/// <summary>
		/// Creates the pipelined object for this task.
		/// </summary>
		protected override AdmObjectPipelined CreatePipelinedObject()
		{
			return new AdmScheduledTaskPipelined(this);
		}

		/// <summary>
		/// Creates a new object of this type and initializes it with the specified properties.
		/// </summary>
		/// <param name="writePropertiesContext">The context that contains information about an operation that writes properties to adsi</param>
		protected override void CreateObject(WritePropertiesContext writePropertiesContext)
		{
			if (writePropertiesContext == null)
			{
				throw new ArgumentNullException(nameof(writePropertiesContext));
			}

			// A caller-supplied ID is kept; otherwise a fresh GUID is written so each new task
			// gets a unique ID.
			if (!writePropertiesContext.PropertiesToWrite.ContainsKey("adm-ScheduledTaskID"))
			{
				// Set the ID of the new task.
				var modification = new PropertyModification("adm-ScheduledTaskID", ADSTYPEENUM.ADSTYPE_OCTET_STRING,
					ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE, new object[] { Guid.NewGuid().ToByteArray() });
				writePropertiesContext.PropertiesToWrite["adm-ScheduledTaskID"] = modification;
			}

			// Without a given start time the task may run from the moment of creation, using local
			// time.
			if (!writePropertiesContext.PropertiesToWrite.ContainsKey("adm-ScheduledTaskNotBeforeDateTime"))
			{
				// Set the default date when the task should start.
				IADsLargeInteger largeValue = AdsiConvert.ToAdsLargeInteger(DateTime.Now);
				var modification = new PropertyModification("adm-ScheduledTaskNotBeforeDateTime", ADSTYPEENUM.ADSTYPE_LARGE_INTEGER,
					ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE, new object[] { largeValue });
				writePropertiesContext.PropertiesToWrite["adm-ScheduledTaskNotBeforeDateTime"] = modification;
			}

			// The object ID is set before the base call so it is written together with the other
			// properties.
			AdmBusinessRuleHelper.SetObjectId(writePropertiesContext);

			base.CreateObject(writePropertiesContext);

			// The initiallly assigned service may not be currently working.
			// In this case the task sync root will be unoccupied - and that state will be misleading.
			// To remedy this, if the assigned service is not found, seize the task to the local service. 
			var csr = new CrossServiceSyncRoot(this);
			if (string.IsNullOrEmpty(csr.OwnerServiceDnsHostName))
			{
				csr.SeizeSyncRoot(false);
			}

			// The scheduler is told only after the object and its owner are in place, so its next
			// poll sees the finished task.
			UpdateTasksSchedule();
		}

		/// <summary>
		/// Writes modifications of the task and updates the tasks schedule.
		/// </summary>
		/// <param name="writePropertiesContext">The context that contains information about an operation that writes properties to adsi</param>
		protected override void ModifyObject(WritePropertiesContext writePropertiesContext)
		{
			if (writePropertiesContext == null)
			{
				throw new ArgumentNullException(nameof(writePropertiesContext));
			}

			// The schedule is refreshed only if the base modification succeeds, since an exception
			// skips the next call.
			base.ModifyObject(writePropertiesContext);

			UpdateTasksSchedule();
		}

		protected override void AddCustomPropertyHandlers(List<CustomPropertyHandlerCollection> handlers)
		{
			base.AddCustomPropertyHandlers(handlers);

			handlers.Add(customPropertyHandlers);
		}

		/// <summary>
		/// Commands the Scheduler service to update its task manager so that it checks if the task assignment has been changed.
		/// Should be called after any successful modification of the task.
		/// </summary>
		protected virtual void UpdateTasksSchedule()
		{
			ScheduledTasksTaskManagerClient.Instance.InitiateUnexpectedPoll();
		}

		/// <summary>
		/// Executes the task immediately; called when the adm-ScheduledTaskRunNow property is set.
		/// </summary>
		protected virtual void RunNowCore()
		{
			ScheduledTasksTaskManagerClient.Instance.RunNow(this);
		}

		#region Nested Classes

		private class AdmScheduledTaskRunNowPropertyHandler : SingleCustomPropertyHandler
		{
			public AdmScheduledTaskRunNowPropertyHandler() : base("adm-ScheduledTaskRunNow", false, ADSTYPEENUM.ADSTYPE_BOOLEAN)
			{
			}

			protected override object[] FetchPropertyValues(ReadPropertiesContext context)
			{
				// The property is calculated and never stored, so reading it returns no values.
				return null;
			}

			protected override void WriteProperty(PropertyModification propertyModification, WritePropertiesContext context)
			{
				if (propertyModification == null)
				{
					throw new ArgumentNullException(nameof(propertyModification));
				}
				if (context == null)
				{
					throw new ArgumentNullException(nameof(context));
				}

				base.WriteProperty(propertyModification, context);

				try
				{
					// Writing false does nothing; only true starts the task, and the value is not
					// reset because it is never stored.
					bool runNow = propertyModification.GetValue<bool>();
					if (runNow)
					{
						// No need to re-set the adm-ScheduledTaskRunNow attribute back to ADS_FALSE
						// since it is a calculated one.

						var admScheduledTask = context.TargetObject as AdmScheduledTask;
						if (admScheduledTask == null)
						{
							// The handler only works on AdmScheduledTask objects; any other target
							// is an invalid operation.
							throw new InvalidOperationException();
						}
						admScheduledTask.RunNowCore();
					}
				}
				catch (InvalidCastException e)
				{
					throw new ComExceptionBuilder(ComHresult.FromWin32(8245), e).CreateException();
				}
			}
		}
		#endregion
	}
}
