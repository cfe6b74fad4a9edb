/*
 * Translates the SendAs extended right between a directory object's access-control entry list and
 * a multi-valued parameter of principal references. BuildSendAsParameter reads the entries held in
 * dacl and yields a replace-style parameter that lists the granted principals.
 * ConvertSendAsParameterModifications does the reverse: it turns a replace or append/delete
 * parameter into entry add and remove modifications. Both directions match principals through
 * PrincipalReferenceEqualityComparer. The conversion queues all grants before all revocations, and
 * the two private helpers compute each one against the same snapshot of SendAs entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Daldalio.Adaxes.Adsi.Exchange.Security;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.AccessControl;
using Daldalio.Adaxes.Interop.Adsi.Cache;

namespace Daldalio.Adaxes.Adsi.Exchange.Security
{
	internal class ADObjectSecurityDescriptor : SecurityDescriptorBase
	{
		/// <summary>
		/// Entry list the descriptor works on, exposed as-is through Dacl, so edits made through
		/// Dacl change what both conversions read.
		/// </summary>
		private readonly List<ADAce> dacl = new List<ADAce>();

		public ADObjectSecurityDescriptor()
		{
		}

		public ADObjectSecurityDescriptor(
			IEnumerable<ADAce> dacl)
		{
			this.dacl.AddRange(dacl);
		}

		public IList<ADAce> Dacl
		{
			get
			{
				return dacl;
			}
		}

		/// <summary>
		/// Yields one APPEND per principal that holds an allow entry for SendAs, and sets
		/// OverrideOldValues so the collection stands for the whole value. An entry qualifies when
		/// it carries the control-access bit and names either SendAs or no extended right at all.
		/// </summary>
		public AdmObjectReferenceModificationCollection BuildSendAsParameter()
		{
            List<ADAce> sendAsAces = new List<ADAce>();
			foreach (ADAce ace in dacl)
			{
				if ((ace.AccessRights & ADS_RIGHTS_ENUM.ADS_RIGHT_DS_CONTROL_ACCESS) != 0
					&& (ace.ExtendedRight == null || ace.ExtendedRight == ADAceExtendedRight.SendAs))
				{
					sendAsAces.Add(ace);
				}
			}

			var comparer = PrincipalReferenceEqualityComparer.Instance;
			HashSet<AdmObjectReference> allowPrincipalReferences = new HashSet<AdmObjectReference>(comparer);
			HashSet<AdmObjectReference> denyPrincipalReferences = new HashSet<AdmObjectReference>(comparer);
			// Scans in list order, so a deny entry bars a principal only from allow entries that
			// come after it. Deny entries count whether or not they name SendAs, while allow
			// entries count only when they name it. Example: [deny A, allow A SendAs, allow B
			// SendAs] yields {B}.
			for (int i = 0; i < sendAsAces.Count; i++)
			{
				ADAce ace = sendAsAces[i];
				if (ace.Deny)
				{
					denyPrincipalReferences.Add(ace.User);
				}
				else if (!denyPrincipalReferences.Contains(ace.User)
					&& ace.ExtendedRight != null)
				{
                    allowPrincipalReferences.Add(ace.User);
				}
			}

            AdmObjectReferenceModificationCollection result = new AdmObjectReferenceModificationCollection();
			result.OverrideOldValues = true;
			foreach (var principalReference in allowPrincipalReferences)
			{
				result.Add(new MultiValuedParameterModification<AdmObjectReference>(ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_APPEND, principalReference));
			}
			return result;
		}

		/// <summary>
		/// Returns the grant modifications followed by the revoke modifications. A null parameter
		/// acts as a replace with an empty set, so every principal holding a SendAs entry is
		/// revoked.
		/// </summary>
		public IList<AceModification> ConvertSendAsParameterModifications(
			AdmObjectReferenceModificationCollection parameterModifications,
			IAdmObjectReferenceResolver objectReferenceResolver)
		{
			List<AceModification> resultModifications = new List<AceModification>();
			List<ADAce> sendAsAces = GetSendAsRelatedAces();
            if (parameterModifications == null)
			{
				parameterModifications = new AdmObjectReferenceModificationCollection();
				parameterModifications.OverrideOldValues = true;
            }
			else
			{
                // References are resolved here, before they are compared with the users of
                // existing entries.
                objectReferenceResolver.ResolveObjectReferences(parameterModifications.ToItems());
			}

			var comparer = PrincipalReferenceEqualityComparer.Instance;
            var principalReferencesToBeAdded = new HashSet<AdmObjectReference>(comparer);
            var principalReferencesToBeRemoved = new HashSet<AdmObjectReference>(comparer);
			// Replace mode: the parameter values are the desired set, and any principal with a
			// SendAs entry outside it is revoked. Example: entries for A and B with parameter {B,
			// C} grant B and C and revoke A. Granting B produces nothing if B already has an allow
			// entry.
			if (parameterModifications.OverrideOldValues)
			{
				foreach (var modification in parameterModifications.ToItems())
				{
					principalReferencesToBeAdded.Add(modification);
				}

				foreach (ADAce ace in sendAsAces)
                {
					if (!principalReferencesToBeAdded.Contains(ace.User))
					{
                        principalReferencesToBeRemoved.Add(ace.User);
					}
				}
			}
			else
			{
                // Incremental mode: APPEND items are granted, DELETE items are revoked and other
                // operations are ignored, so a principal listed under both gets both grant and
                // revoke modifications.
                foreach (var item in parameterModifications)
				{
                    if (item.Operation == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_APPEND)
					{
						principalReferencesToBeAdded.Add(item.Value);
					}
					else if (item.Operation == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_DELETE)
					{
						principalReferencesToBeRemoved.Add(item.Value);
					}
				}
			}

            foreach (AdmObjectReference principalReference in principalReferencesToBeAdded)
			{
                IList<AceModification> aceModifications = CreateModificationsToGrandSendAsRight(principalReference, sendAsAces);
                resultModifications.AddRange(aceModifications);
			}

            foreach (AdmObjectReference principalReference in principalReferencesToBeRemoved)
			{
                IList<AceModification> aceModifications = CreateModificationsToRevokeSendAsRight(principalReference, sendAsAces);
                resultModifications.AddRange(aceModifications);
			}

			return resultModifications;
		}

		/// <summary>
		/// Unlike BuildSendAsParameter, this leaves out entries that name no extended right.
		/// </summary>
		private List<ADAce> GetSendAsRelatedAces()
		{
            List<ADAce> result = new List<ADAce>();
			foreach (ADAce ace in dacl)
			{
				if ((ace.AccessRights & ADS_RIGHTS_ENUM.ADS_RIGHT_DS_CONTROL_ACCESS) != 0
					&& ace.ExtendedRight == ADAceExtendedRight.SendAs)
				{
					result.Add(ace);
				}
			}
			return result;
		}

		/// <summary>
		/// Walks the principal's SendAs entries in order. Explicit deny entries are queued for
		/// removal, and the first allow entry means the right is already granted, so no new entry
		/// is added. Example: [explicit deny A, explicit allow A] gives one Remove and no Add,
		/// while [explicit deny A] alone gives a Remove plus a new explicit SendAs entry.
		/// </summary>
		private static IList<AceModification> CreateModificationsToGrandSendAsRight(
			AdmObjectReference principalReference,
			List<ADAce> sendAsAces)
		{
            List<AceModification> result = new List<AceModification>();
			bool toAdd = true;
            foreach (ADAce ace in sendAsAces)
			{
                if (PrincipalReferenceEqualityComparer.Instance.Equals(principalReference, ace.User))
				{
					if (ace.Deny)
					{
						if (!ace.IsInherited)
						{
							AceModification modification = new AceModification(ace, AceModificationType.Remove);
							result.Add(modification);
						}
						else
						{
                            // if the ace has the Deny type and is inherited,
                            // then we can't avoid creating concurrent "deny send-as rights"
                            // and "allow send-as rights" permission entries
                            // this is certenly a harmful situation
                            // so we don't do any other modifications in this case
							break;
						}
					}
					else
					{
						toAdd = false;
						break;
					}
				}
			}

			if (toAdd)
			{
				ADAce aceToAdd = new ADAce(principalReference, ADS_RIGHTS_ENUM.ADS_RIGHT_DS_CONTROL_ACCESS, false, false);
				aceToAdd.ExtendedRight = ADAceExtendedRight.SendAs;

				AceModification modification = new AceModification(aceToAdd, AceModificationType.Add);
				result.Add(modification);
			}

			return result;
		}

		/// <summary>
		/// Works the other way from the grant helper. The first deny entry stops the scan, and
		/// explicit allow entries seen before it are removed. An inherited allow cannot be removed,
		/// so it stops the scan and leads to a new SendAs entry built with the third constructor
		/// argument true, where the grant path passes false. Example: [explicit allow A, inherited
		/// allow A] gives a Remove of the explicit entry plus that new entry.
		/// </summary>
		private static IList<AceModification> CreateModificationsToRevokeSendAsRight(
			AdmObjectReference principalReference,
			List<ADAce> sendAsAces)
		{
            List<AceModification> result = new List<AceModification>();
			bool toAdd = false;
			foreach (var ace in sendAsAces)
			{
                if (PrincipalReferenceEqualityComparer.Instance.Equals(principalReference, ace.User))
				{
					if (ace.Deny)
					{
						break;
					}
					else
					{
						if (ace.IsInherited)
						{
							toAdd = true;
							break;
						}
						else
						{
							AceModification modification = new AceModification(ace, AceModificationType.Remove);
							result.Add(modification);
						}
					}
				}
			}

            if (toAdd)
			{
				ADAce aceToAdd = new ADAce(principalReference, ADS_RIGHTS_ENUM.ADS_RIGHT_DS_CONTROL_ACCESS, true, false);
				aceToAdd.ExtendedRight = ADAceExtendedRight.SendAs;

				AceModification modification = new AceModification(aceToAdd, AceModificationType.Add);
				result.Add(modification);
            }

			return result;
		}
	}
}
