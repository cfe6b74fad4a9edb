using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Interop.Adsi.AccessControl;
using Daldalio.Adaxes.Ldap;

namespace Daldalio.Adaxes.AccessControl
{
    /// <summary>
    /// Holds information about whether a security principal has particular rights on the specific object
    /// </summary>
    internal class ObjectAccessRightInfo
    {
        /// <summary>
        /// Gets or sets the general permission type. This property is not loaded for Create children and Restore to rights.
        /// Therefore when these rights are checked the explicit access rights MUST be used.
        /// </summary>
        public ADM_PERMISSION_TYPE_ENUM? GeneralPermissionType
        {
            get { return generalPermissionType; }
            set { generalPermissionType = value; }
        }

        /// <summary>
        /// Gets the dictionary of specific permission types for particular objects.
        /// </summary>
        public IDictionary<Guid, ADM_PERMISSION_TYPE_ENUM> SpecificPermissionTypes
        {
            get
            {
                // The dictionary is created on first read, so callers may add entries without
                // checking for null and lookups on an object with no specific entries find
                // nothing.
                if (specificPermissionTypes == null)
                {
                    specificPermissionTypes = new Dictionary<Guid, ADM_PERMISSION_TYPE_ENUM>();
                }

                return specificPermissionTypes;
            }
        }

        /// <summary>
        /// Determines whether the right on the object with the specified object GUID is granted.
        /// </summary>
        /// <param name="objectGuid">The object GUID.</param>
        /// <returns>
        /// <c>true</c> if the right on the object with the specified object GUID is granted; otherwise, <c>false</c>.
        /// </returns>
        public bool IsObjectRightGranted(Guid objectGuid)
        {
            // A specific entry for the GUID always overrides the general permission type, even
            // when the general type is the opposite.
            if (SpecificPermissionTypes.ContainsKey(objectGuid))
            {
                var specificPermissionType = SpecificPermissionTypes[objectGuid];
                return specificPermissionType == ADM_PERMISSION_TYPE_ENUM.ADM_PERMISSION_TYPE_ALLOW;
            }

            if (GeneralPermissionType.HasValue)
            {
                var generalPermissionType = GeneralPermissionType.Value;
                return generalPermissionType == ADM_PERMISSION_TYPE_ENUM.ADM_PERMISSION_TYPE_ALLOW;
            }

            // With no specific entry and no general type, neither grant nor deny is reported; this
            // is the case for Create children and Restore to when the GUID is absent.
            return false;
        }

        /// <summary>
        /// Determines whether the right on the object with the specified object GUID is denied.
        /// </summary>
        /// <param name="objectGuid">The object GUID.</param>
        /// <returns>
        /// <c>true</c> if the right on the object with the specified object GUID is denied; otherwise, <c>false</c>.
        /// </returns>
        public bool IsObjectRightDenied(Guid objectGuid)
        {
            if (SpecificPermissionTypes.ContainsKey(objectGuid))
            {
                var specificPermissionType = SpecificPermissionTypes[objectGuid];
                return specificPermissionType == ADM_PERMISSION_TYPE_ENUM.ADM_PERMISSION_TYPE_DENY;
            }

            if (GeneralPermissionType.HasValue)
            {
                var generalPermissionType = GeneralPermissionType.Value;
                return generalPermissionType == ADM_PERMISSION_TYPE_ENUM.ADM_PERMISSION_TYPE_DENY;
            }

            // IsObjectRightGranted and IsObjectRightDenied can both be false for the same GUID, so
            // callers must not treat "not granted" as "denied".
            return false;
        }

        private ADM_PERMISSION_TYPE_ENUM? generalPermissionType;
        private Dictionary<Guid, ADM_PERMISSION_TYPE_ENUM> specificPermissionTypes;
    }
}
