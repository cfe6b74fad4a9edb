using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Models.Directory;
using Daldalio.Adaxes.Web.Core.ApprovalRequests;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Common.Errors;
using Daldalio.Adaxes.Web.Core.Directory.Api;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using System;

namespace Daldalio.Adaxes.Web.App.Directory.Api
{
    /// <summary>
    /// Registered as the handler context, so every directory object request handler gets these read
    /// rules.
    /// </summary>
    [ServiceRegistration(typeof(IDirectoryObjectRequestHandlerContext))]
    public class AppDirectoryObjectRequestHandlerContext : DirectoryObjectRequestHandlerContext
    {
        /// <summary>
        /// Required, so the context cannot be built without the approval cache.
        /// </summary>
        public required IApprovalRequestRelatedObjectsCache ApprovalRelatedObjects { get; init; }

        /// <summary>
        /// Ensures the specified <paramref name="directoryObject"/> to be in read scope for the current user, plus if it is in approval configuration container.
        /// </summary>
        /// <param name="directoryObject">The directory object to check access for.</param>
        /// <exception cref="ItemNotFoundException">The <paramref name="directoryObject"/> is not in a read scope for the current user.</exception>
        public override void ThrowIfCanNotBeRead(IDirectoryObject directoryObject)
        {
            // The base check runs first; the exceptions below apply only after it refuses the
            // object.
            try
            {
                base.ThrowIfCanNotBeRead(directoryObject);
            }
            catch (ItemNotFoundException)
            {
                // containers within the configuration container are readable
                if (StringComparer.OrdinalIgnoreCase.Equals(directoryObject.Class, "container") && IsConfigurationContainer(directoryObject.GetObjectDN()))
                {
                    // Only objects of class container qualify, so leaf objects in the
                    // configuration container stay unreadable.
                    return;
                }

                // approval requests are not allowed when approvals are disabled
                bool approvalsEnabled = HostAppOperationsSettings.ApprovalsEnabled;
                // With approvals off, an unreadable approval request gives
                // ActionNotAllowedException instead of not-found.
                if (StringComparer.OrdinalIgnoreCase.Equals(directoryObject.Class, "adm-ApprovalRequest") && !approvalsEnabled)
                {
                    throw new ActionNotAllowedException();
                }

                // check if it's a manager/owner/submitter
                if (approvalsEnabled && ApprovalRelatedObjects.IsRelatedObject(directoryObject))
                {
                    return;
                }

                // Rethrowing keeps the base's original not-found exception and stack.
                throw;
            }
        }

        /// <summary>
        /// Determines whether the specified <paramref name="directoryObject"/> has to be accessible for the current user.
        /// </summary>
        /// <param name="directoryObject">The directory object to check access for.</param>
        /// <returns><c>true</c> if the specified <paramref name="directoryObject"/> has to be accessible for the current user, <c>false</c> otherwise.</returns>
        public override bool CanObjectBeRead(DirectoryObjectDto directoryObject)
        {
            if (directoryObject == null)
            {
                throw new ArgumentNullException("directoryObject");
            }

            // Same order as ThrowIfCanNotBeRead, but this version returns false instead of
            // throwing, including for approval requests while approvals are off.
            if (base.CanObjectBeRead(directoryObject))
            {
                return true;
            }

            // containers within the configuration container are readable
            if (StringComparer.OrdinalIgnoreCase.Equals(directoryObject.ObjectType, "container") && IsConfigurationContainer(directoryObject.DN))
            {
                return true;
            }

            if (HostAppOperationsSettings.ApprovalsEnabled && ApprovalRelatedObjects.IsRelatedObject(directoryObject))
            {
                return true;
            }

            return false;
        }

        private bool IsConfigurationContainer(string objectDN)
        {
            var objectDNInfo = new DN(objectDN);
            var configContainerDNInfo = new DN(DirectoryObjectProvider.GetWellKnownObjectDN(WellKnownDirectoryObject.ConfigurationRoot));
            // The container itself is not a descendant of itself, so only nested containers pass.
            if (objectDNInfo.IsDescendantOf(configContainerDNInfo))
            {
                return true;
            }

            return false;
        }
    }
}
