/*
 * Decides whether a user account or a web-server computer account passes an access-control setting
 * of type allow-all, allow-specific or deny-specific. Both public IsAccessAllowed overloads switch
 * on the setting type and hand list matching to the IsAccountBelongTo overloads. Those overloads
 * walk the configured items and stop at the first match. A directory-object item matches through
 * IsMatch, which gets the item's SID from GetObjectSid (either from the reference itself or from
 * the referenced-objects map) and compares it with the account's own SID and its group
 * memberships. Server items can also match by DNS host name.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common;
using Daldalio.Adaxes.Models.Directory.DirectoryObjectReference;

using Daldalio.Adaxes.Web.Core.AccessControl;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebInterface;
using Daldalio.Adaxes.Web.Core.Utils.Logging;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using Daldalio.Adaxes.Web.Core.Resources;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.App.Resources;

namespace Daldalio.Adaxes.Web.App.AccessControl
{
    /// <summary>
    /// Provides methods for checking the access rights of the current user.
    /// </summary>
    [ServiceRegistration(typeof(IAccessControlChecker))]
    public class AccessControlChecker : IAccessControlChecker
    {
        #region Fields
        /// <summary>
        /// Used only to trace references whose SID cannot be resolved; the check result never
        /// depends on it.
        /// </summary>
        private readonly ILogger logger;
        #endregion //Fields


        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="AccessControlChecker"/> class.
        /// </summary>
        /// <param name="logger">Logger.</param>
        public AccessControlChecker(ILogger logger)
        {
            ExceptionHelper.ThrowIfNull(logger, nameof(logger));

            this.logger = logger;
        }
        #endregion //Constructors


        #region IAccessControlChecker Implementation
        /// <summary>
        /// Checks if the specified account is allowed to access the feature.
        /// </summary>
        /// <param name="accountInfo">Information about the account.</param>
        /// <param name="accessControl">Settings for access control.</param>
        /// <returns><c>true</c> if the feature is allowed for the account; otherwise, <c>false</c>.</returns>
        public bool IsAccessAllowed(AccountInfo accountInfo, SettingsWithReferencedObjects<AccessControlSettingsDto> accessControl)
        {
            // A missing settings object counts as no restriction, so the account is allowed.
            if (accessControl.Settings == null)
            {
                return true;
            }

            bool res;
            switch (accessControl.Settings.Type)
            {
                case AccessControlType.AllowAll:
                    res = true;
                    break;
                // Allow-specific with an empty item list lets nobody in, because IsAccountBelongTo
                // returns false when no item matches.
                case AccessControlType.AllowSpecific:
                    res = this.IsAccountBelongTo(accountInfo, accessControl.Settings.AllowedSpecificItems, accessControl.ReferencedObjects);
                    break;
                // Deny-specific inverts the membership test: an account matching any denied item
                // is refused, and an empty list allows every account. Example: if a denied group's
                // SID is among the account's groups, IsMatch returns true and res becomes false.
                case AccessControlType.DenySpecific:
                    res = !this.IsAccountBelongTo(accountInfo, accessControl.Settings.DeniedSpecificItems, accessControl.ReferencedObjects);
                    break;
                default:
                    // Any other enum value is rejected as unsupported rather than treated as allow
                    // or deny; the message is built from a resource template that includes the
                    // type value.
                    string msg = string.Format(CultureInfo.CurrentCulture, global::Daldalio.Adaxes.Web.App.Resources.Strings.ErrorAccessControlTypeNotSupportedTemplate, accessControl.Settings.Type);
                    throw new NotSupportedException(msg);
            }
            return res;
        }


        /// <inheritdoc />
        public bool IsAccessAllowed(ComputerAccountInfo accountInfo, SettingsWithReferencedObjects<AccessControlForServersSettingsDto> accessControl)
        {
            // Makes the same decision as the user overload, but its items are server entries that
            // can match by host name as well as by directory object.
            if (accessControl.Settings == null)
            {
                return true;
            }

            bool res;
            switch (accessControl.Settings.Type)
            {
                case AccessControlType.AllowAll:
                    res = true;
                    break;
                case AccessControlType.AllowSpecific:
                    res = this.IsAccountBelongTo(accountInfo, accessControl.Settings.AllowedSpecificItems, accessControl.ReferencedObjects);
                    break;
                case AccessControlType.DenySpecific:
                    res = !this.IsAccountBelongTo(accountInfo, accessControl.Settings.DeniedSpecificItems, accessControl.ReferencedObjects);
                    break;
                default:
                    string msg = string.Format(CultureInfo.CurrentCulture, global::Daldalio.Adaxes.Web.App.Resources.Strings.ErrorAccessControlTypeNotSupportedTemplate, accessControl.Settings.Type);
                    throw new NotSupportedException(msg);
            }
            return res;
        }
        #endregion //IAccessControlChecker Implementation


        #region Private Methods
        /// <summary>
        /// Returns true on the first item that matches the account and false if none do; null items
        /// are skipped.
        /// </summary>
        private bool IsAccountBelongTo(AccountInfo accountInfo, IList<DirectoryObjectReferenceDto> items, IDictionary<DirectoryObjectKey, ReferencedObjectInfoDto> referencedObjects)
        {
            if (accountInfo == null)
            {
                throw new ArgumentNullException(nameof(accountInfo));
            }

            foreach (var item in items)
            {
                if (item != null && this.IsMatch(accountInfo, item, referencedObjects))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Server entries are tested in order. Within an entry the host name is checked before the
        /// directory object, and either match ends the loop with true.
        /// </summary>
        private bool IsAccountBelongTo(ComputerAccountInfo accountInfo, IList<AccessControlForServersItemDto> items, IDictionary<DirectoryObjectKey, ReferencedObjectInfoDto> referencedObjects)
        {
            if (accountInfo == null)
            {
                throw new ArgumentNullException(nameof(accountInfo));
            }

            foreach (var item in items)
            {
                if (!string.IsNullOrEmpty(item.ServerHostName))
                {
                    // Host names are compared ordinally and case-insensitively, so "WEB01" matches
                    // "web01". An empty or null ServerHostName is never compared.
                    if (StringComparer.OrdinalIgnoreCase.Equals(item.ServerHostName, accountInfo.DnsHostName))
                    {
                        return true;
                    }
                }

                // The computer account is passed where an AccountInfo is expected, so a server
                // entry can name the computer itself or a group it belongs to.
                if (item.Object != null && this.IsMatch(accountInfo, item.Object, referencedObjects))
                {
                    return true;
                }
            }

            return false;
        }


        /// <summary>
        /// Only concrete references can match. Any other reference kind, or a concrete one whose
        /// SID can't be resolved, is traced and treated as no match.
        /// </summary>
        private bool IsMatch(AccountInfo accountInfo, DirectoryObjectReferenceDto objectReference, IDictionary<DirectoryObjectKey, ReferencedObjectInfoDto> referencedObjects)
        {
            if (objectReference is ConcreteDirectoryObjectReferenceDto reference)
            {
                Sid objectSid = this.GetObjectSid(reference, referencedObjects);
                if (objectSid == null)
                {
                    this.logger.Trace(LogStrings.FailedGetObjectSidFromReferenceTemplate, objectReference);
                    return false;
                }
                // Direct match first: the item names this very account.
                if (accountInfo.ObjectSid.Equals(objectSid))
                {
                    return true;
                }

                // Otherwise the item is taken as a group, and the account matches if it is a
                // member.
                if (accountInfo.IsInGroup(objectSid))
                {
                    return true;
                }

                return false;
            }
            this.logger.Trace(LogStrings.FailedGetObjectSidFromReferenceTemplate, objectReference);
            return false;
        }


        /// <summary>
        /// The SID stored on the reference wins. The referenced-objects map, keyed by the reference
        /// Id, is the fallback, and a null map or a missing key yields null.
        /// </summary>
        private Sid GetObjectSid(ConcreteDirectoryObjectReferenceDto reference, IDictionary<DirectoryObjectKey, ReferencedObjectInfoDto> referencedObjects)
        {
            Sid objectSid = reference.GetObjectSid();
            if (objectSid != null)
            {
                return objectSid;
            }
            if (referencedObjects != null
                && referencedObjects.TryGetValue(reference.Id, out var info))
            {
                return info.Sid;
            }

            return null;
        }
        #endregion //Private Methods
    }
}
