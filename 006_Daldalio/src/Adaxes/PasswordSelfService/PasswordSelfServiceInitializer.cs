/*
 * Prepares password self-service at service start. It makes sure the top container, the policies
 * container and the statistics object exist and are registered, registers the invitation,
 * auto-enrollment and report-building task manager clients, starts PssClientEntraIdSynchronizer
 * and hooks service shutdown. Each container step turns a COMException into an
 * InitializationException naming the object, so a failure stops all later steps. On shutdown both
 * cached report types are revoked and the synchronizer is disposed.
 */
using System;
using System.Globalization;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Backend;
using Daldalio.Adaxes.Interop.Adsi.PasswordSelfService;
using Daldalio.Adaxes.PasswordSelfService.EntraIdIntegration;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.PasswordSelfService
{
    internal static class PasswordSelfServiceInitializer
    {
        public static void Initialize()
        {
            try
            {
                WellKnownContainerManager.EnsureExistsAndRegistered(
                    BackendInfo.GetContainerPath("PasswordSelfService"),
                    "container",
                    PasswordSelfServiceStrings.TopContainerDescription,
                    "PasswordSelfService");
            }
            catch (COMException exception)
            {
                // Message formatted in the current culture, with the object's relative name so the
                // error shows which of the three steps failed.
                throw new InitializationException(string.Format(
                                                      CultureInfo.CurrentCulture,
                                                      Strings.ErrorFailedToCreateContainerTemplate,
                                                      FormattedMessageUtils.EncloseConfigObjectName(@"CN=Password Self Service")), exception);
            }


            try
            {
                WellKnownContainerManager.EnsureExistsAndRegistered(
                    BackendInfo.GetContainerPath("PasswordSelfServicePolicies"),
                    "adm-PasswordSelfServicePolicyContainer",
                    PasswordSelfServiceStrings.PoliciesContainerDescription,
                    "PasswordSelfServicePolicies");
            }
            catch (COMException exception)
            {
                throw new InitializationException(string.Format(
                                                      CultureInfo.CurrentCulture,
                                                      Strings.ErrorFailedToCreateContainerTemplate,
                                                      FormattedMessageUtils.EncloseConfigObjectName(@"CN=Policies")), exception);
            }


            try
            {
                WellKnownContainerManager.EnsureExistsAndRegistered(
                    BackendInfo.GetContainerPath("PasswordSelfServiceStatistics"),
                    "adm-PasswordSelfServiceStatistics",
                    PasswordSelfServiceStrings.StatisticsObjectDescription,
                    "PasswordSelfServiceStatistics");
            }
            catch (COMException exception)
            {
                throw new InitializationException(string.Format(
                                                      CultureInfo.CurrentCulture,
                                                      Strings.ErrorFailedToCreateContainerTemplate,
                                                      FormattedMessageUtils.EncloseConfigObjectName(@"CN=Statistics")), exception);
            }


            // A new invitation client is created here, while the other two clients are shared
            // instances.
            SendEnrollmentInvitationTaskManagerClient sendEnrollmentInvitationTaskManagerClient = new SendEnrollmentInvitationTaskManagerClient();
            TaskManager.Instance.RegisterClient(sendEnrollmentInvitationTaskManagerClient);



            TaskManager.Instance.RegisterClient(AutoEnrollmentTaskManagerClient.Instance);
            // Once registered, the report client is polled; its FirstPollDateTime asks for the
            // first poll right away.
            TaskManager.Instance.RegisterClient(BuildPssReportTaskManagerClient.Instance);

            PssClientEntraIdSynchronizer.Instance.Initialize();

            // Each Initialize call attaches the handler once more; it is not detached here.
            Initializer.ServiceShuttingDown += Initializer_ServiceShuttingDown;
        }



        private static void Initializer_ServiceShuttingDown(object sender, EventArgs e)
        {
            PssReportsCache pssReportsCache = new PssReportsCache();
            // Revokes the two report types the report client builds; a report no longer in the
            // cache is scheduled by the client's first poll, since a missing report is always due.
            pssReportsCache.Revoke(ADM_PSSREPORTTYPE_ENUM.ADM_PSSREPORTTYPE_ENROLLMENT);
            pssReportsCache.Revoke(ADM_PSSREPORTTYPE_ENUM.ADM_PSSREPORTTYPE_INACTIVEUSERS);

            // Disposed after the cache calls, matching the Initialize call made at startup.
            PssClientEntraIdSynchronizer.Instance.Dispose();
        }
    }
}
