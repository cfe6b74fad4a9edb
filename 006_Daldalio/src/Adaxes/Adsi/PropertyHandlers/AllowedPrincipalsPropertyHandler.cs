/*
 * Exposes a calculated, DN-valued property. It lists the principals that hold a fixed, full set of
 * allowed rights in the binary security descriptor stored in another attribute of the target, and
 * turns writes of that property into edits of that descriptor's DACL. Reads and every write path
 * first load the descriptor with a base-scope search, then use TryExtractObjInfo to pick the
 * qualifying ACEs and resolve each SID to a directory object. Written values are DNs that are
 * bound and converted to SIDs. Changes go back as a whole descriptor, or as a clear of the
 * attribute when the DACL ends up empty. ACEs whose SID cannot be resolved are never reported and
 * never removed.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Security.AccessControl;
using System.Security.Principal;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.AccessControl;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Adsi.PropertyHandlers
{
    public class AllowedPrincipalsPropertyHandler : SingleCustomPropertyHandler
    {
        /// <summary>
        /// Every one of these rights must be present for an ACE to count as granting a listed
        /// principal. The same mask is written into each ACE this handler creates, so created ACEs
        /// are recognised on the next read.
        /// </summary>
        private const ADS_RIGHTS_ENUM accessMaskAce = ADS_RIGHTS_ENUM.ADS_RIGHT_DELETE | ADS_RIGHTS_ENUM.ADS_RIGHT_READ_CONTROL | ADS_RIGHTS_ENUM.ADS_RIGHT_WRITE_DAC | ADS_RIGHTS_ENUM.ADS_RIGHT_WRITE_OWNER | ADS_RIGHTS_ENUM.ADS_RIGHT_DS_CREATE_CHILD | ADS_RIGHTS_ENUM.ADS_RIGHT_DS_DELETE_CHILD | ADS_RIGHTS_ENUM.ADS_RIGHT_ACTRL_DS_LIST | ADS_RIGHTS_ENUM.ADS_RIGHT_DS_SELF | ADS_RIGHTS_ENUM.ADS_RIGHT_DS_READ_PROP | ADS_RIGHTS_ENUM.ADS_RIGHT_DS_WRITE_PROP | ADS_RIGHTS_ENUM.ADS_RIGHT_DS_DELETE_TREE | ADS_RIGHTS_ENUM.ADS_RIGHT_DS_LIST_OBJECT | ADS_RIGHTS_ENUM.ADS_RIGHT_DS_CONTROL_ACCESS;

        /// <summary>
        /// Win32 error code turned into the HRESULT of the exception thrown when a written value's
        /// object has no objectSid.
        /// </summary>
        private const int ErrorDsUnwillingToPerform = 8245;

        /// <summary>
        /// Attribute holding the binary security descriptor; it is both searched for and written
        /// back by this handler.
        /// </summary>
        private readonly string schemaPropName;

        /// <summary>
        /// The calculated property is registered with DN-string values and false for the base's
        /// read-only flag, so it accepts writes.
        /// </summary>
        public AllowedPrincipalsPropertyHandler(string calculatedPropName, string schemaPropName)
            : base(calculatedPropName, false, ADSTYPEENUM.ADSTYPE_DN_STRING)
        {
            this.schemaPropName = schemaPropName;
        }

        protected override object[] FetchPropertyValues(ReadPropertiesContext context)
        {
            if (context == null)
            {
                throw new ArgumentNullException(nameof(context));
            }

            // An unbound object has no directory entry to search, so no values are reported.
            if (!context.TargetObject.ObjectInfo.Bound)
            {
                return null;
            }

            // false: a missing descriptor yields null here instead of a synthesized one.
            var securityDescriptor = GetRawSecurityDescriptor(context.TargetObject.ObjectInfo.Path, false);
            if (securityDescriptor == null || securityDescriptor.DiscretionaryAcl == null)
            {
                return null;
            }

            var discretionaryAcl = securityDescriptor.DiscretionaryAcl;
            var ldapNames = new List<string>();
            var enumerator = discretionaryAcl.GetEnumerator();
            // Each qualifying, resolvable ACE contributes its principal's DN. A principal with two
            // qualifying ACEs is listed twice, and a DACL with no qualifying ACE yields an empty
            // array rather than null.
            while (enumerator.MoveNext())
            {
                ObjInfo info;
                if (TryExtractObjInfo(enumerator.Current, out info))
                {
                    ldapNames.Add(info.Dn);
                }
            }

            return ldapNames.ToArray();
        }

        protected override void WriteProperty(PropertyModification propertyModification, WritePropertiesContext context)
        {
            if (propertyModification == null)
            {
                throw new ArgumentNullException(nameof(propertyModification));
            }

            if (context == null)
            {
                throw new ArgumentNullException(nameof(context));
            }

            // Any other control code, such as ADS_PROPERTY_NONE, leaves the descriptor untouched.
            if (propertyModification.ControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_CLEAR)
            {
                ClearSecurityDescriptor(context);
            }
            else if (propertyModification.ControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE)
            {
                UpdateSecurityDescriptor(propertyModification, context);
            }
            else if (propertyModification.ControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_APPEND)
            {
                AddSecurityDescriptor(propertyModification, context);
            }
            else if (propertyModification.ControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_DELETE)
            {
                RemoveSecurityDescriptor(propertyModification, context);
            }
        }

        /// <summary>
        /// Removes every qualifying ACE, keeps all other ACEs, and writes only if at least one was
        /// removed.
        /// </summary>
        private void ClearSecurityDescriptor(WritePropertiesContext context)
        {
            var securityDescriptor = GetRawSecurityDescriptor(context.TargetObject.ObjectInfo.Path, false);
            if (securityDescriptor == null || securityDescriptor.DiscretionaryAcl == null)
            {
                return;
            }

            var allowsPrincipalsAdded = false;
            // Walking from the last index down keeps the indices not yet visited valid after
            // RemoveAce shifts later entries.
            for (int i = securityDescriptor.DiscretionaryAcl.Count - 1; i >= 0; i--)
            {
                ObjInfo info;
                if (TryExtractObjInfo(securityDescriptor.DiscretionaryAcl[i], out info))
                {
                    allowsPrincipalsAdded = true;
                    securityDescriptor.DiscretionaryAcl.RemoveAce(i);
                }
            }

            if (allowsPrincipalsAdded)
            {
                ModifyObjectInDirectory(securityDescriptor, context);
            }
        }

        /// <summary>
        /// Makes the qualifying ACEs match the written set. Example: qualifying ACEs for A and B,
        /// values A and C. B's ACE is removed, A's is kept and A leaves the set, then an ACE for C
        /// is appended.
        /// </summary>
        private void UpdateSecurityDescriptor(PropertyModification propertyModification, WritePropertiesContext context)
        {
            // Converted before the descriptor is read, so a value that cannot be turned into a SID
            // throws before anything changes.
            var principalsSids = ConvertValuesToSids(propertyModification.Values);

            // true: when the attribute is empty, a descriptor with no DACL is synthesized, and the
            // else branch below supplies one.
            var securityDescriptor = GetRawSecurityDescriptor(context.TargetObject.ObjectInfo.Path, true);

            // Set on removals as well as additions; it alone decides whether anything is written.
            var allowsPrincipalsAdded = false;
            if (securityDescriptor.DiscretionaryAcl != null)
            {
                for (int i = securityDescriptor.DiscretionaryAcl.Count - 1; i >= 0; i--)
                {
                    ObjInfo info;
                    if (TryExtractObjInfo(securityDescriptor.DiscretionaryAcl[i], out info))
                    {
                        // After this pass principalsSids holds only the principals that still need
                        // an ACE.
                        if (principalsSids.Contains(info.Sid))
                        {
                            principalsSids.Remove(info.Sid);
                        }
                        else
                        {
                            allowsPrincipalsAdded = true;
                            securityDescriptor.DiscretionaryAcl.RemoveAce(i);
                        }
                    }
                }
            }
            else
            {
                // ACL revision 2, which fits the plain CommonAce entries added below, with zero
                // initial capacity.
                securityDescriptor.DiscretionaryAcl = new RawAcl(2, 0);
            }

            if (principalsSids.Count > 0)
            {
                foreach (var principalSid in principalsSids)
                {
                    // Not inheritable (AceFlags.None), no callback data, and the full
                    // accessMaskAce, so TryExtractObjInfo recognises it later.
                    var ace = new CommonAce(AceFlags.None, AceQualifier.AccessAllowed, (int)accessMaskAce, principalSid.SecurityIdentifier, false, null);
                    allowsPrincipalsAdded = true;
                    // Inserting at Count appends after all existing ACEs.
                    securityDescriptor.DiscretionaryAcl.InsertAce(securityDescriptor.DiscretionaryAcl.Count, ace);
                }
            }

            if (allowsPrincipalsAdded)
            {
                ModifyObjectInDirectory(securityDescriptor, context);
            }
        }

        /// <summary>
        /// Removes qualifying ACEs whose SID is among the values. Values with no such ACE are
        /// ignored.
        /// </summary>
        private void RemoveSecurityDescriptor(PropertyModification propertyModification, WritePropertiesContext context)
        {
            var principalsSids = ConvertValuesToSids(propertyModification.Values);

            var securityDescriptor = GetRawSecurityDescriptor(context.TargetObject.ObjectInfo.Path, true);

            // A missing attribute gives a synthesized descriptor with no DACL, so there is nothing
            // to remove and nothing is written.
            if (securityDescriptor.DiscretionaryAcl == null)
            {
                return;
            }

            var allowsPrincipalsAdded = false;
            for (int i = securityDescriptor.DiscretionaryAcl.Count - 1; i >= 0; i--)
            {
                ObjInfo info;
                if (TryExtractObjInfo(securityDescriptor.DiscretionaryAcl[i], out info)
                    && principalsSids.Contains(info.Sid))
                {
                    allowsPrincipalsAdded = true;
                    securityDescriptor.DiscretionaryAcl.RemoveAce(i);
                }
            }

            if (allowsPrincipalsAdded)
            {
                ModifyObjectInDirectory(securityDescriptor, context);
            }
        }

        /// <summary>
        /// Adds ACEs only for principals lacking a qualifying one, and never removes any. Writing
        /// an already present principal therefore causes no directory write.
        /// </summary>
        private void AddSecurityDescriptor(PropertyModification propertyModification, WritePropertiesContext context)
        {
            var principalsSids = ConvertValuesToSids(propertyModification.Values);

            var securityDescriptor = GetRawSecurityDescriptor(context.TargetObject.ObjectInfo.Path, true);

            var allowsPrincipalsAdded = false;
            if (securityDescriptor.DiscretionaryAcl != null)
            {
                for (int i = securityDescriptor.DiscretionaryAcl.Count - 1; i >= 0; i--)
                {
                    ObjInfo info;
                    if (TryExtractObjInfo(securityDescriptor.DiscretionaryAcl[i], out info)
                        && principalsSids.Contains(info.Sid))
                    {
                        principalsSids.Remove(info.Sid);
                    }
                }
            }
            else
            {
                securityDescriptor.DiscretionaryAcl = new RawAcl(2, 0);
            }

            if (principalsSids.Count > 0)
            {
                foreach (var principalSid in principalsSids)
                {
                    var ace = new CommonAce(AceFlags.None, AceQualifier.AccessAllowed, (int)accessMaskAce, principalSid.SecurityIdentifier, false, null);
                    allowsPrincipalsAdded = true;
                    securityDescriptor.DiscretionaryAcl.InsertAce(securityDescriptor.DiscretionaryAcl.Count, ace);
                }
            }

            if (allowsPrincipalsAdded)
            {
                ModifyObjectInDirectory(securityDescriptor, context);
            }
        }

        /// <summary>
        /// Replaces the whole attribute with the descriptor's binary form. When the DACL has no
        /// entries left, the attribute is cleared instead. Example: Clear on a DACL holding only
        /// two qualifying ACEs removes both, then clears the attribute, owner included.
        /// </summary>
        private void ModifyObjectInDirectory(RawSecurityDescriptor securityDescriptor, WritePropertiesContext context)
        {
            PropertyModification modification;
            if (securityDescriptor != null && securityDescriptor.DiscretionaryAcl != null && securityDescriptor.DiscretionaryAcl.Count != 0)
            {
                // BinaryLength gives the exact buffer size GetBinaryForm fills from offset 0.
                byte[] descriptor = new byte[securityDescriptor.BinaryLength];
                securityDescriptor.GetBinaryForm(descriptor, 0);
                modification = new PropertyModification(schemaPropName, ADSTYPEENUM.ADSTYPE_NT_SECURITY_DESCRIPTOR, ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE, new object[] { descriptor });
            }
            else
            {
                modification = new PropertyModification(schemaPropName, ADSTYPEENUM.ADSTYPE_NT_SECURITY_DESCRIPTOR, ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_CLEAR, null);
            }

            context.TargetObject.ModifyObjectInDirectory(new[] { modification });
        }

        /// <summary>
        /// Binds the object named by the value, loading only objectSid, and builds a Sid from those
        /// bytes starting at offset 0.
        /// </summary>
        private static Sid ConvertToSid(string value)
        {
            var sidProperty = AdsiHelper.GetAttributeValue<byte[]>(
                (IADsPropertyList)AdmObjectBinder.BindToObject(new AdsPath(null, value), null, false, new[] { "objectSid" }),
                "objectSid",
                null);

            // Without objectSid there is no SID to place in an ACE, so the write fails with a
            // message naming the value.
            if (sidProperty == null)
            {
                throw new DirectoryComException(
                    string.Format(
                        CultureInfo.CurrentCulture,
                        AdsiStrings.ErrorConvertToSecurityIdentifierTemplate,
                        value),
                    Interop.ComHresult.FromWin32(ErrorDsUnwillingToPerform));
            }

            return new Sid(sidProperty, 0);
        }

        /// <summary>
        /// Reads the descriptor with a base-scope search on the object itself, loading only
        /// schemaPropName. When the attribute is absent, createNotExist chooses between null and a
        /// new self-relative descriptor. That descriptor has BUILTIN\Administrators as owner, no
        /// group, no SACL and the DACL-present flag set but no DACL object, so callers must create
        /// the RawAcl themselves.
        /// </summary>
        private RawSecurityDescriptor GetRawSecurityDescriptor(AdsPath path, bool createNotExist)
        {
            var searchResult = DirectorySearcherExtenstion.GetFirstSearchResult(
                DirectorySearcherBuilder
                    .Default(path)
                    .Scope(ADS_SCOPEENUM.ADS_SCOPE_BASE)
                    .AddPropertiesToLoad(schemaPropName)
                    .Build());

            byte[] descriptor = searchResult.GetValue<byte[]>(schemaPropName);
            if (descriptor == null)
            {
                if (createNotExist)
                {
                    var administratorsSid = new Sid(WellKnownSidType.BuiltinAdministratorsSid, null);
                    return new RawSecurityDescriptor(ControlFlags.DiscretionaryAclPresent | ControlFlags.SelfRelative,
                        administratorsSid.SecurityIdentifier, null, null, null);
                }

                return null;
            }

            return new RawSecurityDescriptor(descriptor, 0);
        }

        /// <summary>
        /// True only for an access-allowed ACE whose mask contains every bit of accessMaskAce.
        /// Extra bits do not disqualify it; a missing bit or a deny ACE does.
        /// </summary>
        private static bool HasRights(AceType aceType, ADS_RIGHTS_ENUM accessMask)
        {
            if (aceType == AceType.AccessAllowed
                && (accessMask & accessMaskAce) == accessMaskAce)
            {
                return true;
            }

            return false;
        }

        private static bool TryExtractObjInfo(GenericAce genericAce, out ObjInfo result)
        {
            // Only CommonAce entries qualify, so ObjectAce and other ACE kinds are skipped.
            if (genericAce == null || !(genericAce is CommonAce))
            {
                result = null;
                return false;
            }

            var commonAce = (CommonAce)genericAce;
            var accessMask = (ADS_RIGHTS_ENUM)commonAce.AccessMask;
            if (!HasRights(commonAce.AceType, accessMask))
            {
                result = null;
                return false;
            }

            var sid = new Sid(commonAce.SecurityIdentifier);
            // Resolution searches the on-premise directory across forests. A SID with no matching
            // object yields false, so its ACE is invisible to reads and untouched by removals.
            var principal = InterForestQueries.GetObjectBySid(sid, null, DirectoryTypes.OnPremise, false, true);
            if (principal != null)
            {
                result = new ObjInfo
                {
                    Sid = sid,
                    Dn = principal.AdsPath.DN
                };

                return true;
            }

            result = null;
            return false;
        }

        /// <summary>
        /// Non-string values are skipped silently, and duplicates collapse according to Sid
        /// equality. An empty result makes Update remove every qualifying ACE.
        /// </summary>
        private static HashSet<Sid> ConvertValuesToSids(System.Collections.ObjectModel.ReadOnlyCollection<object> values)
        {
            var principalsSids = new HashSet<Sid>();
            foreach (var value in values)
            {
                if (value is string)
                {
                    var sid = ConvertToSid((string)value);
                    principalsSids.Add(sid);
                }
            }

            return principalsSids;
        }

        /// <summary>
        /// Pairs a resolved principal's SID, used to match written values, with its DN, used as the
        /// reported value.
        /// </summary>
        private class ObjInfo
        {
            public Sid Sid { get; set; }

            public string Dn { get; set; }
        }
    }
}
