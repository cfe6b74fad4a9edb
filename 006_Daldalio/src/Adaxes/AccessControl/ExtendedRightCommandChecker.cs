using System;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.CommandPipeline;
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Directory.Connectors;
using Daldalio.Adaxes.Ldap;
using Iads = Daldalio.Adaxes.Interop.Adsi;

namespace Daldalio.Adaxes.AccessControl
{
    /// <summary>
    /// Abstract credentials checker class for determining access rights based on extended rights attributes.
    /// </summary>
    public abstract class ExtendedRightCommandChecker : BaseCommandChecker
    {
        /// <summary>
        /// Ensures that given extended right is granted on a certain object.
        /// </summary>
        /// <param name="command">Command being processed.</param>
        /// <param name="extendedRightGuid">Extended right GUID.</param>
        protected static void EnsureExtendedRightGranted(ICommand command, Guid extendedRightGuid)
        {
            if (command == null)
                throw new ArgumentNullException(nameof(command));

            // Checks the right on the command's own target object.
            EnsureExtendedRightGranted(command, command.TargetObject.ObjectInfo.Path, extendedRightGuid);
        }

        /// <summary>
        /// Ensures that given extended right is granted on certain object.
        /// </summary>
        /// <param name="command">Command being processed.</param>
        /// <param name="targetObjectPath">Target object path.</param>
        /// <param name="extendedRightGuid">Extended right GUID.</param>
        protected static void EnsureExtendedRightGranted(ICommand command, AdsPath targetObjectPath, Guid extendedRightGuid)
        {
            if (command == null)
                throw new ArgumentNullException(nameof(command));

            if (targetObjectPath == null)
                throw new ArgumentNullException(nameof(targetObjectPath));

            // Non-DN or serverless paths cannot be resolved to a server and DN, so they are denied
            // before any lookup.
            if (targetObjectPath.PathType != AdsPathType.DN)
            {
                FailCommandWithAccessDenied(command);
                return;
            }

            if (string.IsNullOrEmpty(targetObjectPath.Server))
            {
                FailCommandWithAccessDenied(command);
                return;
            }

            IDirectoryServerInfo serverInfo = ServerInfoFactory.GetServerInfo(targetObjectPath.Server);
            DN objectDN = new DN(targetObjectPath.DN);
            var accessInfos = ObjectAccessInfoFetcher.GetAccessInfo(
                serverInfo,
                new DN[] { objectDN },
                command.ClientContext.AccessToken,
                Iads.AccessControl.ADS_RIGHTS_ENUM.ADS_RIGHT_DS_CONTROL_ACCESS);
            ObjectAccessInfo accessInfo;

            // A missing entry is always reported as access denied, with no existence check.
            if (!accessInfos.TryGetValue(objectDN, out accessInfo))
            {
                FailCommandWithAccessDenied(command);
                return;
            }

            if (accessInfo.ExtendedRightsInfo.IsObjectRightGranted(extendedRightGuid))
                return;

            FailCommandWithAccessDenied(command);
        }
    }
}
