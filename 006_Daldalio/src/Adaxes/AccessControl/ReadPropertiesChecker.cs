using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Ldap;

namespace Daldalio.Adaxes.AccessControl
{
	/// <summary>
	/// Base class for <see cref="IAdmReadPropertiesAction"/> and <see cref="ReadAcesAction"/> checkers.
	/// </summary>
	public abstract class ReadPropertiesChecker : BaseCommandChecker
	{
		internal static bool IsPropertyAllowedToRead(string propertyName, ObjectAccessInfo accessInfo,
		                                             bool isNamingContext)
		{
			// The blocked list is checked first, so no later rule, naming-context or otherwise,
			// can expose these properties.
			if (alwaysInvisibleProperties.Contains( propertyName ))
			{
				return false;
			}

			if (isNamingContext)
			{
                // Since some Active Directory namespaces no longer return an error when accessing
                // the naming context object, ensure we always return its objectGuid and objectClass
                // so the naming context(s) always appear as first-level containers.

                if (StringComparer.OrdinalIgnoreCase.Equals( "objectGuid", propertyName )
                 || StringComparer.OrdinalIgnoreCase.Equals( "objectClass", propertyName))
				{
					return true;
				}
			}

			if (alwaysVisibleProperties.Contains( propertyName ))
			{
				return true;
			}

			Guid attributeGuid;
			// A name with no schema GUID can only be judged by the general read-property
			// permission.
			if (!AccessControlHelper.TryGetPropertyGuid( propertyName, out attributeGuid ))
			{
				return AccessControlHelper.IsRightGranted( accessInfo.ReadPropertiesInfo.GeneralPermissionType );
			}

			// The security descriptor is readable with either read-control or SACL access, not
			// through its attribute GUID.
			if (attributeGuid == AttributeGuids.NTSecurityDescriptor)
			{
				// If the user can read the dacl, this is enough to allow to read the ntSecurityDescriptor.

				if (accessInfo.ReadControl.HasValue &&
				    accessInfo.ReadControl.Value ==
				    Interop.Adsi.AccessControl.ADM_PERMISSION_TYPE_ENUM.ADM_PERMISSION_TYPE_ALLOW)
				{
					return true;
				}

				// An allowed read-control is enough; otherwise the SACL right decides, and when
				// neither is known the answer is false.
				if (accessInfo.AccessSacl.HasValue)
				{
					return accessInfo.AccessSacl.Value ==
					       Interop.Adsi.AccessControl.ADM_PERMISSION_TYPE_ENUM.ADM_PERMISSION_TYPE_ALLOW;
				}

				return false;
			}

			return accessInfo.ReadPropertiesInfo.IsObjectRightGranted( attributeGuid );
		}

		/// <summary>
		/// Both sets compare case-insensitively, matching how LDAP attribute names are treated.
		/// </summary>
		private static readonly HashSet<string> alwaysInvisibleProperties =
			new HashSet<string>(StringComparer.OrdinalIgnoreCase)
				{
					"adm-PasswordSelfServiceEnrollmentInfo",
					"adm-ServiceAdministratorSid",
                    "adm-TotpEnrollmentInfo",
                    "adm-ApprovalRequestData",
                    "adm-LicenseInfo",
                    "adm-PublicKey",
                    "adm-EncryptedValue",
                    "adm-EncryptedValuePrior",
                    "adm-EncryptedValueNew",
                    "adm-EncryptionKeyId"
                };

        private static readonly HashSet<string> alwaysVisibleProperties =
			new HashSet<string>(StringComparer.OrdinalIgnoreCase)
				{
					"objectGuid",
					"adspath",
					"adm-MembersGuid",
					"adm-DirectMembersGuid",
					"adm-MemberOfGuid",
					"adm-DirectMemberOfGuid",
					"isDeleted",
                    "adm-DirectoryType"
				};
	}
}
