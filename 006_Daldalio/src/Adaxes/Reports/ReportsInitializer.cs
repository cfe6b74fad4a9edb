/*
 * Prepares the report subsystem by making sure five report containers exist and are registered. It
 * then hooks the scheduled-report client into the task manager and repairs stopped scheduled
 * report tasks. Containers are handled strictly in sequence. The first failure is wrapped in an
 * InitializationException and thrown, so the later containers, the task-manager registration and
 * the repair step are skipped.
 */
using System;
using System.Globalization;
using Daldalio.Adaxes.Backend;
using Daldalio.Adaxes.Reports.Schedule;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.ScheduledTasks;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Reports;

static class ReportsInitializer
{
    public static void Init()
    {
        try
        {
            // Each call passes the container path, its object class, a description and its
            // registration key. The reports, overviews and schedule containers share
            // adm-BuiltinObjectContainer, while the root and the categories container have their
            // own classes.
            WellKnownContainerManager.EnsureExistsAndRegistered(
                BackendInfo.GetContainerPath("ReportsRoot"),
                "adm-ReportsRootContainer",
                BackendStrings.ReportsRootContainerDescription,
                "ReportsRoot");
        }
        catch (Exception ex)
        {
            // The name in the message is a fixed literal, so it reads "CN=Reports Root" whatever
            // RDN the container actually has.
            throw new InitializationException(
                string.Format(CultureInfo.CurrentCulture,
                Strings.ErrorFailedToCreateContainerTemplate,
                FormattedMessageUtils.EncloseConfigObjectName("CN=Reports Root")), ex);
        }
        try
        {
            WellKnownContainerManager.EnsureExistsAndRegistered(
                BackendInfo.GetContainerPath("Reports"),
                "adm-BuiltinObjectContainer",
                BackendStrings.ReportsContainerDescription,
                "Reports");
        }
        catch (Exception ex)
        {
            throw new InitializationException(
                string.Format(
                CultureInfo.CurrentCulture,
                Strings.ErrorFailedToCreateContainerTemplate,
                FormattedMessageUtils.EncloseConfigObjectName("CN=Reports")), ex);
        }
        try
        {
            WellKnownContainerManager.EnsureExistsAndRegistered(
                BackendInfo.GetContainerPath("ReportOverviews"),
                "adm-BuiltinObjectContainer",
                BackendStrings.ReportOverviewsContainerDescription,
                "ReportOverviews");
        }
        catch (Exception ex)
        {
            throw new InitializationException(
                string.Format(CultureInfo.CurrentCulture,
                Strings.ErrorFailedToCreateContainerTemplate,
                FormattedMessageUtils.EncloseConfigObjectName("CN=Report Overviews")), ex);
        }
        try
        {
            WellKnownContainerManager.EnsureExistsAndRegistered(
                BackendInfo.GetContainerPath("ReportSchedule"),
                "adm-BuiltinObjectContainer",
                BackendStrings.ReportScheduleContainerDescription,
                "ReportSchedule");
        }
        catch (Exception ex)
        {
            throw new InitializationException(
                string.Format(CultureInfo.CurrentCulture,
                Strings.ErrorFailedToCreateContainerTemplate,
                FormattedMessageUtils.EncloseConfigObjectName("CN=Report Schedule")), ex);
        }
        try
        {
            WellKnownContainerManager.EnsureExistsAndRegistered(
                BackendInfo.GetContainerPath("ReportCategories"),
                "adm-ReportCategoryContainer",
                BackendStrings.ReportCategoriesContainerDescription,
                "ReportCategories");
        }
        catch (Exception ex)
        {
            throw new InitializationException(
                string.Format(CultureInfo.CurrentCulture,
                Strings.ErrorFailedToCreateContainerTemplate,
                FormattedMessageUtils.EncloseConfigObjectName("CN=Categories")), ex);
        }

        // Registration happens only after every container exists. The shutdown handler removes the
        // same singleton instance that is added here.
        TaskManager.Instance.RegisterClient(ScheduledReportTaskManagerClient.Instance);

        Initializer.ServiceShuttingDown += delegate
        {
            TaskManager.Instance.UnregisterClient(ScheduledReportTaskManagerClient.Instance);
        };

        // Runs last and is given the schedule container path and the adm-ReportScheduledTask
        // class, which pick out the report tasks to repair.
        AdmScheduledTaskHelper.FixInappropriatelyStoppedTasks(
            BackendInfo.GetContainerPath("ReportSchedule"),
            "adm-ReportScheduledTask");
    }
}
