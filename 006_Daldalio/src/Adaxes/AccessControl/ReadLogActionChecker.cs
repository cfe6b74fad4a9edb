/*
 * Decides whether a client may read a log through the target object. Preprocess accepts only
 * DN-addressed targets and fetches the caller's control-access rights on that one DN from its
 * directory server. It fails the command as access denied unless the extended right for the
 * requested log type is granted. Failures are reported through FailCommandWithAccessDenied rather
 * than by throwing, so each failing branch returns right after.
 */
using System;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.CommandPipeline;
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Directory.Connectors;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.AccessControl;
using Daldalio.Adaxes.Ldap;

namespace Daldalio.Adaxes.AccessControl
{
    /// <summary>
    /// Checks for <see cref="IAdmReadLogAction"/> instances.
    /// </summary>
    public class ReadLogActionChecker : BaseCommandChecker
    {
        #region Implementation of BaseCommandChecker

        /// <summary>
        /// Allows the checker to do command checks check.
        /// </summary>
        /// <param name="command">Command</param>
        /// <returns>True if command checks must be performed for the passed command, false otherwise.</returns>
        protected override bool CanCheck(ICommand command)
        {
            if (command == null)
            {
                throw new ArgumentNullException("command");
            }

            return command.Action is IAdmReadLogAction;
        }

        /// <summary>
        /// Does additional command checks.
        /// </summary>
        /// <param name="command">Command</param>
        protected override void Postprocess(ICommand command)
        {
        }

        /// <summary>
        /// Does command check check.
        /// </summary>
        /// <param name="command">Command</param>
        protected override void Preprocess(ICommand command)
        {
            if (command == null)
            {
                throw new ArgumentNullException("command");
            }

            // The cast depends on CanCheck having admitted only IAdmReadLogAction commands; any
            // other action would throw InvalidCastException here.
            var logAction = (IAdmReadLogAction)command.Action;

            // Rights are fetched by distinguished name below, so a target addressed by any other
            // path type is refused instead of looked up.
            if (command.TargetObject.ObjectInfo.Path.PathType != AdsPathType.DN)
            {
                FailCommandWithAccessDenied(command);
                return;
            }

            var directoryServerInfo = ServerInfoFactory.GetServerInfo(command.TargetObject.ObjectInfo.Path.Server);

            // The fetcher takes a batch of DNs and returns a dictionary keyed by DN, so dns[0] is
            // also the key used to read the result.
            var dns = new[] { command.TargetObject.ObjectInfo.DN };
            var accessToken = command.ClientContext.AccessToken;
            const ADS_RIGHTS_ENUM adsRights = ADS_RIGHTS_ENUM.ADS_RIGHT_DS_CONTROL_ACCESS;

            var accessInfo = ObjectAccessInfoFetcher.GetAccessInfo(directoryServerInfo, dns, accessToken, adsRights);

            ObjectAccessInfo accessInfoEntry;
            // No entry for the target means no rights information came back, which counts as a
            // denial.
            if (!accessInfo.TryGetValue(dns[0], out accessInfoEntry))
            {
                FailCommandWithAccessDenied(command);
                return;
            }

            // Summary logs need ReadSummaryLog, and every other log type needs
            // ReadLoggingInformation. An explicit entry for the right wins over the general
            // permission, and with neither set the right is not granted.
            if (logAction.LogType == ADM_LOG_TYPE_ENUM.ADM_LOG_TYPE_SUMMARYLOG)
            {
                if (!accessInfoEntry.ExtendedRightsInfo.IsObjectRightGranted(ExtendedRights.ReadSummaryLog))
                {
                    FailCommandWithAccessDenied(command);
                    return;
                }
            }
            else
            {
                if (!accessInfoEntry.ExtendedRightsInfo.IsObjectRightGranted(ExtendedRights.ReadLoggingInformation))
                {
                    FailCommandWithAccessDenied(command);
                    return;
                }
            }
        }

        #endregion
    }
}
