/*
 * Creates the built-in daily, weekly and monthly report schedules as configuration objects. A
 * static factory maps each well-known schedule GUID to a nested creator. The caller passes that
 * GUID to InitializeBuiltinObject, which binds the ReportSchedule container, returns early if an
 * object with the GUID already exists, and otherwise calls the subclass's CreateBuiltinObject.
 * Each subclass supplies its own name, description and recurrence pattern. All three share
 * CreateReportScheduledTask, which builds, configures and commits the object.
 */
using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Resources;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.BusinessRules;
using Daldalio.Adaxes.Interop.Adsi.Reports.Schedule;
using Daldalio.Adaxes.Interop.Adsi.ScheduledTasks;

namespace Daldalio.Adaxes.Backend
{
  internal abstract class BuiltinReportScheduleCreator : BuiltinConfigObjectCreator
  {
    /// <summary>
    /// Assigned as the OperationType of every schedule built here.
    /// </summary>
    private const string scheduledTaskOperationType = "none";

    // Creates the built-in report schedule if it doesn't exist, using the provided GUID
    public override void InitializeBuiltinObject(Guid configObjectGuid)
    {
      // Get the container for the schedule objects
      IADsContainer scheduleContainer =
        (IADsContainer)AdmObjectBinder.BindToObject(BackendInfo.GetContainerPath("ReportSchedule"), null, false, null);

      // The container is bound before the try block, so a binding failure is not caught below and
      // propagates to the caller.
      try
      {
        // Don't override already existing objects
        if (IsBuiltinObjExist("ReportSchedule", configObjectGuid))
          return;

        // Create the built-in schedule
        CreateBuiltinObject(scheduleContainer, configObjectGuid, Name, null);
      }
      catch (Exception e)
      {
        // Failures in the existence check or in creation are logged with code 2014 and this
        // creator's Name instead of being rethrown, so initialization of other objects can
        // continue.
        LogCreateBuiltinObjectError(e, 2014, Name);
      }
    }

    /// <summary>
    /// Each call builds a new dictionary with fresh creator instances, pairing each of the three
    /// GUIDs with the creator that builds that schedule.
    /// </summary>
    public static Dictionary<Guid, BuiltinConfigObjectCreator> GetBuiltinReportScheduleCreators()
    {
      return new Dictionary<Guid, BuiltinConfigObjectCreator>()
               {
                 { WellKnownBuiltinConfigObjects.ReportScheduleGuidDaily,   new CreatorDaily() },
                 { WellKnownBuiltinConfigObjects.ReportScheduleGuidWeekly,  new CreatorWeekly() },
                 { WellKnownBuiltinConfigObjects.ReportScheduleGuidMonthly, new CreatorMonthly() },
               };
    }

    /// <summary>
    /// Builds the RDN from the display name, so a name of "Daily" becomes "CN=Daily". The object is
    /// committed only by SetInfo at the end, after every property and the recurrence pattern have
    /// been set.
    /// </summary>
    private IAdmReportScheduledTask CreateReportScheduledTask(IADsContainer container, string name, string description, Guid configObjectGuid)
    {
      // Prepare the RDN
      var rdn = "CN=" + name;

      // Create the config object
      IAdmReportScheduledTask schedule = (IAdmReportScheduledTask)container.Create("adm-ReportScheduledTask", rdn);
      schedule.Put("description", description);

      // Set the object's GUID to track it during future upgrades
      schedule.Put("adm-BuiltinObjectGuid", configObjectGuid.ToByteArray());

      // Set the business rule properties
      schedule.ObjectType = "user";
      schedule.OperationType = scheduledTaskOperationType;
      schedule.ExecutionMoment = ADM_BUSINESSRULEEXECMOMENT_ENUM.ADM_BUSINESSRULEEXECMOMENT_BEFORE;
      schedule.Disabled = false;
      schedule.AllowForSelfScheduling = true;

      // Set the configured recurrence pattern
      schedule.SetRecurrencePattern(GetRecurrencePattern());

      // Writes all preceding Put calls and property assignments together. It must run after
      // SetRecurrencePattern or the pattern would not be part of this write.
      schedule.SetInfo();
      return schedule;
    }

    // Returns the recurrence pattern instance for the schedule
    protected abstract IAdmRecurrencePattern GetRecurrencePattern();

    /// <summary>
    /// Builds the daily schedule, recurring every day because Interval is 1.
    /// </summary>
    private class CreatorDaily : BuiltinReportScheduleCreator
    {
      protected override IAdmRecurrencePattern GetRecurrencePattern()
      {
        var recurrencePattern = new AdmRecurrencePattern();
        recurrencePattern.RecurrenceType = ADM_RECURRENCEPATTERNTYPE_ENUM.ADM_RECURRENCEPATTERNTYPE_DAILY;
        recurrencePattern.Interval = 1;
        DateTime now = DateTime.Now;
        // Keeps today's local date but fixes the time at 01:00:00. For example, a call at 14:25:07
        // yields the same date at 01:00:00, and the other two creators follow the same rule.
        recurrencePattern.PatternStartDateTime = new DateTime(now.Year, now.Month, now.Day, 1, 0, 0);
        return recurrencePattern;
      }

      protected override IAdmObject CreateBuiltinObject(IADsContainer container, Guid configObjectGuid, string name, IAdmObject objectToRestore)
      {
        return (IAdmObject)CreateReportScheduledTask(container, name, ReportStrings.ReportScheduleDescriptionDaily, configObjectGuid);
      }

      protected override string Name
      {
        get { return ReportStrings.ReportScheduleNameDaily; }
      }
    }

    /// <summary>
    /// Builds the weekly schedule.
    /// </summary>
    private class CreatorWeekly : BuiltinReportScheduleCreator
    {
      protected override IAdmRecurrencePattern GetRecurrencePattern()
      {
        var recurrencePattern = new AdmRecurrencePattern();
        recurrencePattern.RecurrenceType = ADM_RECURRENCEPATTERNTYPE_ENUM.ADM_RECURRENCEPATTERNTYPE_WEEKLY;
        // The mask holds only Sunday, so the schedule fires once a week on that day. Unlike the
        // daily pattern, no Interval is assigned here.
        recurrencePattern.DayOfWeekMask = ADM_DAYSOFWEEK_ENUM.ADM_DAYSOFWEEK_SUNDAY;
        DateTime now = DateTime.Now;
        recurrencePattern.PatternStartDateTime = new DateTime(now.Year, now.Month, now.Day, 1, 0, 0);
        return recurrencePattern;
      }

      protected override IAdmObject CreateBuiltinObject(IADsContainer container, Guid configObjectGuid, string name, IAdmObject objectToRestore)
      {
        return (IAdmObject)CreateReportScheduledTask(container, name, ReportStrings.ReportScheduleDescriptionWeekly, configObjectGuid);
      }

      protected override string Name
      {
        get { return ReportStrings.ReportScheduleNameWeekly; }
      }
    }

    /// <summary>
    /// Builds the monthly schedule. It uses a DayOfMonth of -1 rather than a fixed date, so months
    /// of any length are handled.
    /// </summary>
    private class CreatorMonthly : BuiltinReportScheduleCreator
    {
      protected override IAdmRecurrencePattern GetRecurrencePattern()
      {
        var recurrencePattern = new AdmRecurrencePattern();
        recurrencePattern.RecurrenceType = ADM_RECURRENCEPATTERNTYPE_ENUM.ADM_RECURRENCEPATTERNTYPE_MONTHLY;
        recurrencePattern.DayOfMonth = -1; // The last day of the month
        DateTime now = DateTime.Now;
        recurrencePattern.PatternStartDateTime = new DateTime(now.Year, now.Month, now.Day, 1, 0, 0);
        return recurrencePattern;
      }

      protected override IAdmObject CreateBuiltinObject(IADsContainer container, Guid configObjectGuid, string name, IAdmObject objectToRestore)
      {
        return (IAdmObject)CreateReportScheduledTask(container, name, ReportStrings.ReportScheduleDescriptionMonthly, configObjectGuid);
      }

      protected override string Name
      {
        get { return ReportStrings.ReportScheduleNameMonthly; }
      }
    }
  }
}
