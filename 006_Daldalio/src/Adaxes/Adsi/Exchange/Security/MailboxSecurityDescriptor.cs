/*
 * Converts between a mailbox's list of permission entries and per-trustee permission objects.
 * BuildMailboxRights folds the entries, in list order, into one AdmExchangeMailboxPermission per
 * trustee, with allowed, denied and inherited bitmasks plus the owner. ConvertToAceModifications
 * goes the other way: it diffs a full permissions array against dacl to yield Remove and Add
 * modifications, and it translates an incremental modifications array directly. Both paths take an
 * optional per-trustee auto-mapping map and match trustees through
 * PrincipalReferenceEqualityComparer.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Cache;

namespace Daldalio.Adaxes.Adsi.Exchange.Security
{
	internal class MailboxSecurityDescriptor : SecurityDescriptorBase
	{
		/// <summary>
		/// Copied into the result of BuildMailboxRights only when it is not null.
		/// </summary>
		private AdmObjectReference owner;
		private readonly List<MailboxAce> dacl = new List<MailboxAce>();

		public MailboxSecurityDescriptor()
		{
		}

		public MailboxSecurityDescriptor(
			AdmObjectReference owner,
			IEnumerable<MailboxAce> dacl)
		{
			this.owner = owner;
			this.dacl.AddRange(dacl);
		}

		public AdmObjectReference Owner
		{
			get
			{
				return owner;
			}
			set
			{
				owner = value;
			}
		}

		public IList<MailboxAce> Dacl
		{
			get
			{
				return dacl;
			}
		}

		public AdmExchangeMailboxRights BuildMailboxRights()
		{
            AdmExchangeMailboxRights result = new AdmExchangeMailboxRights();

            if (Owner != null)
			{
                result.OwnerInternal = Owner;
			}

            // One permission per trustee, built in entry order; the dictionary uses the principal
            // comparer for references, as used elsewhere.
            Dictionary<AdmObjectReference, AdmExchangeMailboxPermission> allowAndDenyDictionary
				= new Dictionary<AdmObjectReference, AdmExchangeMailboxPermission>(dacl.Count, PrincipalReferenceEqualityComparer.Instance);
			for (int aceIndex = 0; aceIndex < dacl.Count; aceIndex++)
			{
                var ace = dacl[aceIndex];
                AdmObjectReference userReference = ace.User;
				AddMailboxPermissionToMap(allowAndDenyDictionary, userReference, ace);
			}

            foreach (var pair in allowAndDenyDictionary)
			{
                result.AddPermissionInternal(pair.Value);
			}

			return result;
		}

		/// <summary>
		/// Earlier entries win. Rights the trustee already holds as inherited are dropped from each
		/// later entry, an entry never re-adds a right of its own type, and an explicit entry also
		/// skips rights already set with the opposite type. Example: [inherited allow R, explicit
		/// deny R] gives Allowed=R and InheritedAllowed=R with Denied empty. [explicit allow R,
		/// inherited deny R] puts R in Allowed, Denied and InheritedDenied, because inherited
		/// entries are not masked by the opposite type.
		/// </summary>
		private static void AddMailboxPermissionToMap(Dictionary<AdmObjectReference, AdmExchangeMailboxPermission> permissionMap, AdmObjectReference trusteeObjectReference, MailboxAce ace)
		{
			var aceAccessRights = ace.AccessRights;
            AdmExchangeMailboxPermission permission;
            if (!permissionMap.TryGetValue(trusteeObjectReference, out permission))
			{
                // A trustee seen for the first time starts with zero allowed and denied rights.
                permission = new AdmExchangeMailboxPermission(0, 0, trusteeObjectReference);
				permissionMap.Add(trusteeObjectReference, permission);
			}

			aceAccessRights &= ~(permission.InheritedAllowedRights | permission.InheritedDeniedRights);
			if (ace.Deny)
			{
				aceAccessRights &= ~permission.DeniedRights;
				if (!ace.IsInherited)
				{
					aceAccessRights &= ~permission.AllowedRights;
				}
				
				if (ace.IsInherited)
				{
					permission.InheritedDeniedRights |= aceAccessRights;
				}
				permission.DeniedRights |= aceAccessRights;
			}
			else
			{
				aceAccessRights &= ~permission.AllowedRights;
				if (!ace.IsInherited)
				{
					aceAccessRights &= ~permission.DeniedRights;
				}

				if (ace.IsInherited)
				{
					permission.InheritedAllowedRights |= aceAccessRights;
				}
				permission.AllowedRights |= aceAccessRights;
			}
		}

		public IList<AceModification> ConvertToAceModifications(
			AdmExchangeMailboxPermission[] permissions,
            AdmExchangeMailboxRightsModification[] modifications)
		{
			return ConvertToAceModifications(
				permissions,
				modifications,
				new Dictionary<AdmObjectReference, bool>(PrincipalReferenceEqualityComparer.Instance));
		}

		public IList<AceModification> ConvertToAceModifications(
			AdmExchangeMailboxPermission[] permissions,
			AdmExchangeMailboxRightsModification[] modifications,
			Dictionary<AdmObjectReference, bool> autoMappingModifications)
		{
			// Null permissions with no modifications return an empty array, and the map is not
			// read.
			if (permissions == null)
			{
				if (modifications == null || modifications.Length == 0)
				{
					return Array.Empty<AceModification>();
				}
			}

			List<AceModification> resultModifications = new List<AceModification>();

			// Modifications derived from permissions come before the incremental ones in the
			// result.
			if (permissions != null)
			{
                AddAceModificationsForPermissions(permissions, autoMappingModifications, resultModifications);
			}

			if (modifications != null)
			{
				AddAceModificationsForPermissionModifications(modifications, autoMappingModifications, resultModifications);
			}

			return resultModifications;
		}

		/// <summary>
		/// Takes the desired state of each trustee from permissions and records what the current
		/// entries already give. It then emits, per trustee and in this order: removal of unwanted
		/// explicit denies, removal of unwanted explicit allows, new allows and new denies.
		/// Trustees absent from permissions lose all their explicit entries.
		/// </summary>
		private void AddAceModificationsForPermissions(
			AdmExchangeMailboxPermission[] permissions,
			Dictionary<AdmObjectReference, bool> autoMappingModifications,
			List<AceModification> resultModifications)
		{
			Dictionary<AdmObjectReference, ConvertToAceModificationPermissionInfo> permissionMap =
				new Dictionary<AdmObjectReference, ConvertToAceModificationPermissionInfo>(PrincipalReferenceEqualityComparer.Instance);
			// Several permissions for the same trustee are unioned through MergePermission.
			foreach (AdmExchangeMailboxPermission permission in permissions)
			{
				ConvertToAceModificationPermissionInfo info;
				if (!permissionMap.TryGetValue(permission.TrusteeInternal, out info))
				{
					info = new ConvertToAceModificationPermissionInfo();
					permissionMap.Add(permission.TrusteeInternal, info);
				}

				info.MergePermission(permission);
			}

			// Map entries for trustees that are not in permissions are ignored.
			foreach (var pair in permissionMap)
			{
                bool autoMappingModification;
                if (autoMappingModifications.TryGetValue(pair.Key, out autoMappingModification))
				{
					pair.Value.AutoMapping = autoMappingModification;
				}
			}

			foreach (var ace in dacl)
			{
				ConvertToAceModificationPermissionInfo info;
                if (!permissionMap.TryGetValue(ace.User, out info))
				{
					// the ace doesn't match any of the permissions

					// AD can't change inherited aces themselves
                    // but it can remove explicit aces
                    if (!ace.IsInherited)
					{
						resultModifications.Add(new AceModification(ace, AceModificationType.Remove));
					}
				}
                else
				{
					// Inherited entries cannot be removed. An inherited deny already supplies its
					// rights, so they are dropped from the desired deny, and any desired allow it
					// covers is marked to be granted explicitly. Explicit entries are recorded as
					// present, and the rights they hold beyond the desired set are queued for
					// removal. Example: desired Allowed=FA with an inherited deny FA gives
					// MustBeOverridenAllowRights=FA.
					if (ace.Deny)
					{
						if (ace.IsInherited)
						{
							info.DeniedRights &= ~ace.AccessRights;
							info.MustBeOverridenAllowRights |= info.AllowedRights & ace.AccessRights;
						}
						else
						{
							info.DeniedRightsAlreadySet |= ace.AccessRights;
							info.DeniedRightsToBeRemoved |= ace.AccessRights & ~info.DeniedRights;
						}
					}
					else
					{
						// Same rules for allow entries, with the roles of allow and deny swapped.
						if (ace.IsInherited)
						{
							info.AllowedRights &= ~ace.AccessRights;
							info.MustBeOverridenDenyRights |= info.DeniedRights & ace.AccessRights;
						}
						else
						{
							info.AllowedRightsAlreadySet |= ace.AccessRights;
							info.AllowedRightsToBeRemoved |= ace.AccessRights & ~info.AllowedRights;
						}
					}
				}
			}

			foreach (var pair in permissionMap)
			{
				// only explicit aces can be deleted
                // that's why we delete all forbidden rights
                // that belong explicit deny aces
                if (pair.Value.DeniedRightsToBeRemoved != 0)
				{
					// The removal is built from the combined rights to remove rather than from the
					// original entry objects.
					MailboxAce dummyAce = new MailboxAce(pair.Key, pair.Value.DeniedRightsToBeRemoved, true, false);
					resultModifications.Add(new AceModification(dummyAce, AceModificationType.Remove));
				}

				// autoMapping flag can be set only on an allow ace
				if (pair.Value.AutoMapping != null)
				{
					// remove explicit allow "Read" right if any
					if ((pair.Value.AllowedRightsAlreadySet & ADM_EXCHANGE_MAILBOX_RIGHTS_ENUM.ADM_EXCHANGE_MAILBOX_RIGHTS_FULL_ACCESS) != 0)
					{
						// The existing explicit full-access allow is removed here and added again
						// below, so the new entry carries the requested auto-mapping value.
						pair.Value.AllowedRightsToBeRemoved |= ADM_EXCHANGE_MAILBOX_RIGHTS_ENUM.ADM_EXCHANGE_MAILBOX_RIGHTS_FULL_ACCESS;
						pair.Value.AllowedRightsAlreadySet &= ~ADM_EXCHANGE_MAILBOX_RIGHTS_ENUM.ADM_EXCHANGE_MAILBOX_RIGHTS_FULL_ACCESS;
					}

					// set "Read" right in order to save autoMapping info
					pair.Value.AllowedRights |= ADM_EXCHANGE_MAILBOX_RIGHTS_ENUM.ADM_EXCHANGE_MAILBOX_RIGHTS_FULL_ACCESS;
				}

				if (pair.Value.AllowedRightsToBeRemoved != 0)
				{
					MailboxAce dummyAce = new MailboxAce(pair.Key, pair.Value.AllowedRightsToBeRemoved, false, false);
					resultModifications.Add(new AceModification(dummyAce, AceModificationType.Remove));
				}

				// explicit allow aces must override inherited deny aces
                ADM_EXCHANGE_MAILBOX_RIGHTS_ENUM allowedRightsToBeAdded =
                    (pair.Value.AllowedRights & ~pair.Value.AllowedRightsAlreadySet)
                    | (pair.Value.MustBeOverridenAllowRights & ~pair.Value.AllowedRightsAlreadySet);
				// Example: desired Allowed=FA with an inherited allow FA clears AllowedRights, so
				// nothing is added unless auto-mapping forced FA back in. With an inherited deny
				// FA instead, MustBeOverridenAllowRights=FA, so an explicit allow FA is added.
				if (allowedRightsToBeAdded != 0)
				{
					MailboxAce dummyAce = new MailboxAce(pair.Key, allowedRightsToBeAdded, false, false);
					if (pair.Value.AutoMapping != null)
					{
						// autoMapping flag must be set on allow aces only
						dummyAce.AutoMapping = pair.Value.AutoMapping.Value;
					}
					resultModifications.Add(new AceModification(dummyAce, AceModificationType.Add));
				}

				// explicit deny aces must override inherited allow aces
				// but explicit allow ace can be created without override it
				var deniedRightsToBeAdded =
					(pair.Value.DeniedRights & ~pair.Value.DeniedRightsAlreadySet)
                    | (pair.Value.MustBeOverridenDenyRights & ~pair.Value.DeniedRightsAlreadySet);
				// Mirrors the allow case: desired denies not yet explicit, plus denies needed over
				// inherited allows.
				if (deniedRightsToBeAdded != 0)
				{
					MailboxAce dummyAce = new MailboxAce(pair.Key, deniedRightsToBeAdded, true, false);
                    resultModifications.Add(new AceModification(dummyAce, AceModificationType.Add));
				}
			}
		}

		/// <summary>
		/// Translates each modification directly, without comparing it against a desired state.
		/// APPEND adds an explicit allow entry, a deny entry or both with the given rights, DELETE
		/// removes them, and other operations are ignored. Auto-mapping is attached only to
		/// appended allow entries that include full access.
		/// </summary>
		private void AddAceModificationsForPermissionModifications(
            AdmExchangeMailboxRightsModification[] permissionModifications,
			Dictionary<AdmObjectReference, bool> autoMappingModifications,
			List<AceModification> resultModifications)
		{
			var comparer = PrincipalReferenceEqualityComparer.Instance;
			foreach (AdmExchangeMailboxRightsModification modification in permissionModifications)
			{
				if (modification.Operation == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_APPEND)
				{
					if (modification.PermissionInternal.AllowedRights != 0)
					{
						MailboxAce dummyAce = new MailboxAce(modification.PermissionInternal.TrusteeInternal, modification.PermissionInternal.AllowedRights, false, false);
                        if ((modification.PermissionInternal.AllowedRights & ADM_EXCHANGE_MAILBOX_RIGHTS_ENUM.ADM_EXCHANGE_MAILBOX_RIGHTS_FULL_ACCESS) != 0
                            && autoMappingModifications.ContainsKey(modification.PermissionInternal.TrusteeInternal))
						{
							dummyAce.AutoMapping = autoMappingModifications[modification.PermissionInternal.TrusteeInternal];
						}
						resultModifications.Add(new AceModification(dummyAce, AceModificationType.Add));
					}

					if (modification.PermissionInternal.DeniedRights != 0)
					{
						MailboxAce dummyAce = new MailboxAce(modification.PermissionInternal.TrusteeInternal, modification.PermissionInternal.DeniedRights, true, false);
						resultModifications.Add(new AceModification(dummyAce, AceModificationType.Add));
					}
				}
				else if (modification.Operation == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_DELETE)
				{
					// Example: a DELETE for trustee T with both masks zero removes every explicit
					// entry of T in dacl, while its inherited entries stay.
					if (modification.PermissionInternal.AllowedRights == 0
						&& modification.PermissionInternal.DeniedRights == 0)
					{
						// remove all the explicit mailbox rights of the trustee

						foreach (var ace in dacl)
						{
							if (!ace.IsInherited && comparer.Equals(ace.User, modification.PermissionInternal.TrusteeInternal))
							{
								resultModifications.Add(new AceModification(ace, AceModificationType.Remove));
							}
						}
					}

					if (modification.PermissionInternal.AllowedRights != 0)
					{
						MailboxAce dummyAce = new MailboxAce(modification.PermissionInternal.TrusteeInternal, modification.PermissionInternal.AllowedRights, false, false);
						resultModifications.Add(new AceModification(dummyAce, AceModificationType.Remove));
					}

					if (modification.PermissionInternal.DeniedRights != 0)
					{
						MailboxAce dummyAce = new MailboxAce(modification.PermissionInternal.TrusteeInternal, modification.PermissionInternal.DeniedRights, true, false);
						resultModifications.Add(new AceModification(dummyAce, AceModificationType.Remove));
					}
				}
			}
		}

		/// <summary>
		/// Per-trustee accumulator for AddAceModificationsForPermissions. AllowedRights and
		/// DeniedRights hold the desired rights, and the AlreadySet masks hold what explicit
		/// entries already give. The ToBeRemoved masks hold explicit rights outside the desired
		/// set, and the MustBeOverriden masks hold desired rights that an opposite inherited entry
		/// forces to be set explicitly.
		/// </summary>
		private class ConvertToAceModificationPermissionInfo
		{
			private ADM_EXCHANGE_MAILBOX_RIGHTS_ENUM allowedRights;
			private ADM_EXCHANGE_MAILBOX_RIGHTS_ENUM allowedRightsToBeRemoved;
			private ADM_EXCHANGE_MAILBOX_RIGHTS_ENUM allowedRightsAlreadySet;
			private ADM_EXCHANGE_MAILBOX_RIGHTS_ENUM deniedRights;
			private ADM_EXCHANGE_MAILBOX_RIGHTS_ENUM deniedRightsToBeRemoved;
			private ADM_EXCHANGE_MAILBOX_RIGHTS_ENUM deniedRightsAlreadySet;
			private ADM_EXCHANGE_MAILBOX_RIGHTS_ENUM mustBeOverridenAllowRights;
			private ADM_EXCHANGE_MAILBOX_RIGHTS_ENUM mustBeOverridenDenyRights;
			private bool? autoMapping = null;

			public ADM_EXCHANGE_MAILBOX_RIGHTS_ENUM AllowedRights
			{
				get
				{
					return allowedRights;
				}
				set
				{
					allowedRights = value;
				}
			}

			public ADM_EXCHANGE_MAILBOX_RIGHTS_ENUM AllowedRightsToBeRemoved
			{
				get
				{
					return allowedRightsToBeRemoved;
				}
				set
				{
					allowedRightsToBeRemoved = value;
				}
			}

			public ADM_EXCHANGE_MAILBOX_RIGHTS_ENUM AllowedRightsAlreadySet
			{
				get
				{
					return allowedRightsAlreadySet;
				}
				set
				{
					allowedRightsAlreadySet = value;
				}
			}

			public ADM_EXCHANGE_MAILBOX_RIGHTS_ENUM DeniedRights
			{
				get
				{
					return deniedRights;
				}
				set
				{
					deniedRights = value;
				}
			}

			public ADM_EXCHANGE_MAILBOX_RIGHTS_ENUM DeniedRightsToBeRemoved
			{
				get
				{
					return deniedRightsToBeRemoved;
				}
				set
				{
					deniedRightsToBeRemoved = value;
				}
			}

			public ADM_EXCHANGE_MAILBOX_RIGHTS_ENUM DeniedRightsAlreadySet
			{
				get
				{
					return deniedRightsAlreadySet;
				}
				set
				{
					deniedRightsAlreadySet = value;
				}
			}

			public ADM_EXCHANGE_MAILBOX_RIGHTS_ENUM MustBeOverridenAllowRights
			{
				get
				{
					return mustBeOverridenAllowRights;
				}
				set
				{
					mustBeOverridenAllowRights = value;
				}
			}

			public ADM_EXCHANGE_MAILBOX_RIGHTS_ENUM MustBeOverridenDenyRights
			{
				get
				{
					return mustBeOverridenDenyRights;
				}
				set
				{
					mustBeOverridenDenyRights = value;
				}
			}

			public bool? AutoMapping
			{
				get
				{
					return autoMapping;
				}
				set
				{
					autoMapping = value;
				}
			}

			/// <summary>
			/// Unions the rights, so merging never takes a right away.
			/// </summary>
			public void MergePermission(AdmExchangeMailboxPermission permission)
			{
				allowedRights |= permission.AllowedRights;
				deniedRights |= permission.DeniedRights;
			}
		}
	}
}
