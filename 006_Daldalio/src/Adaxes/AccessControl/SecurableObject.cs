/*
 * Holds the access-control view of one directory object: its parsed DN and domain, the schema GUID
 * of its main class, its SID, the owner and group from its security descriptor, and the DNs of
 * people linked to it as managers, secretaries or assistant. CreateFromSearchResult builds an
 * instance from one search result. It reads raw attribute values, decodes the binary SID and
 * security descriptor, and resolves the main object class through the service schema. It returns
 * null instead of an object when the result lacks object classes or a DN, or when the class is
 * unknown. Permissions are added afterwards one at a time with AddPermission and read back as an
 * array.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Directory.Ldap;
using Daldalio.Adaxes.Directory.Schema;
using Daldalio.Adaxes.Interop.Adsi.AccessControl;
using Daldalio.Adaxes.Interop.Adsi.Search;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Utils;


namespace Daldalio.Adaxes.AccessControl
{
    /// <summary>
    /// All fields are fixed at construction except the permission set, which starts unset and is
    /// filled through AddPermission.
    /// </summary>
    [SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "acl", Justification = "Name is well-known and conventional in this context.")]
    internal sealed class SecurableObject
    {
        readonly DN dn;
        readonly string dnAsStringFromDirectory;
        readonly string domainName;
        readonly Guid objectClassSchemaGuid;
        /// <summary>
        /// Stays null until the first AddPermission call.
        /// </summary>
        HashSet<RolePermission> acl;
        readonly Sid objectSid;
        readonly Sid ownerSid;
        readonly Sid groupSid;
        readonly string[] managedByDNs;
        readonly string managerDN;
        readonly string[] secretaryDNs;
        readonly string assistantDN;


        /// <summary>
        /// The DN string is kept as received alongside its parsed form; ParseDN can throw
        /// InvalidDNException, which then escapes this constructor and CreateFromSearchResult.
        /// </summary>
        public SecurableObject(
            string dnAsStringFromDirectory, Guid objectClassSchemaGuid, Sid objectSid,
            Sid ownerSid, Sid groupSid, string[] managedByDNs, string managerDN,
            string[] secretaryDNs, string assistantDN
        )
        {

            this.dnAsStringFromDirectory = dnAsStringFromDirectory;

            dn = ParseDN(dnAsStringFromDirectory);
            // The domain is derived from the parsed DN, so it reflects ParseDN's result, including
            // the extended-DN fallback.
            domainName = AdsiHelper.GetObjectDomain(dn);


            this.objectClassSchemaGuid = objectClassSchemaGuid;
            this.objectSid = objectSid;
            this.ownerSid = ownerSid;
            this.groupSid = groupSid;
            this.managedByDNs = managedByDNs;
            this.managerDN = managerDN;
            this.secretaryDNs = secretaryDNs;
            this.assistantDN = assistantDN;
        }


        public DN DN { get { return dn; } }
        public string DNAsStringFromDirectory { get { return dnAsStringFromDirectory; } }
        public string DomainName { get { return domainName; } }
        public Guid ObjectClassSchemaGuid { get { return objectClassSchemaGuid; } }
        public Sid ObjectSid { get { return objectSid; } }
        public Sid OwnerSid { get { return ownerSid; } }
        public Sid GroupSid { get { return groupSid; } }
        public string[] ManagedByDNs { get { return managedByDNs; } }
        public string ManagerDN { get { return managerDN; } }
        public string[] SecretaryDNs { get { return secretaryDNs; } }
        public string AssistantDN { get { return assistantDN; } }


        /// <summary>
        /// A permission equal, by RolePermission equality, to one already held is dropped by the
        /// HashSet.
        /// </summary>
        public void AddPermission(RolePermission permission)
        {
            if (acl == null)
            {
                acl = new HashSet<RolePermission>();
            }

            acl.Add(permission);
        }

        public RolePermission[] GetPermissions()
        {
            // The field is read once so the null check and the copy work on the same set.
            var localCopy = acl;
            if (localCopy == null)
            {
                // Null, not an empty array, means no permission was ever added.
                return null;
            }

            // Returns a new array, so later AddPermission calls do not change what the caller
            // already holds.
            return localCopy.ToArray();
        }


        /// <summary>
        /// Every attribute is extracted first and the result is validated only afterwards; absent
        /// attributes become null fields rather than errors.
        /// </summary>
        public static SecurableObject CreateFromSearchResult(IAdmSearchResult searchResult)
        {
            List<string> objectClasses = null;
            // The values are copied into a List so the fallback below can index the last class and
            // the schema query can take an array.
            var objectClassesFromResult = AdmSearchResult.ExtractValues(searchResult, "objectClass");
            if (objectClassesFromResult != null)
            {
                objectClasses = new List<string>(objectClassesFromResult.Count);

                foreach (string objectClass in objectClassesFromResult)
                {
                    objectClasses.Add(objectClass);
                }
            }


            var dnFromResult = (string)AdmSearchResult.ExtractValue(searchResult, "distinguishedName");

            Sid objectSid = null;
            var objectSidBytes = (byte[])AdmSearchResult.ExtractValue(searchResult, "objectSid");
            if (objectSidBytes != null)
            {
                // The SID is decoded from the raw bytes starting at offset 0.
                objectSid = new Sid(objectSidBytes, 0);
            }

            Sid ownerSid = null;
            Sid groupSid = null;
            // The descriptor is present only when the search loaded it, and its owner or group can
            // be missing from it; either case leaves the matching SID null.
            var sdBytes = (byte[])AdmSearchResult.ExtractValue(searchResult, "ntSecurityDescriptor");
            if (sdBytes != null)
            {
                var rsd = new System.Security.AccessControl.RawSecurityDescriptor(sdBytes, 0);
                if (rsd.Owner != null)
                {
                    ownerSid = new Sid(rsd.Owner);
                }

                if (rsd.Group != null)
                {
                    groupSid = new Sid(rsd.Group);
                }
            }

            // The single-valued managedBy and the multi-valued adm-ManagedByList are merged into
            // one array with managedBy first. Example: managedBy set plus two list values gives
            // three elements, index 0 from managedBy and 1 and 2 from the list; with neither
            // present the array stays null.
            string managedByDN = (string)AdmSearchResult.ExtractValue(searchResult, "managedBy");
            var managedByList = AdmSearchResult.ExtractValues(searchResult, "adm-ManagedByList");
            int managedByDNCount = 0;
            if (managedByDN != null)
            {
                ++managedByDNCount;
            }

            if (managedByList != null)
            {
                managedByDNCount += managedByList.Count;
            }

            string[] managedByDNs = null;
            if (managedByDNCount > 0)
            {
                managedByDNs = new string[managedByDNCount];

                int destArrayIndex = 0;
                if (managedByDN != null)
                {
                    managedByDNs[destArrayIndex] = managedByDN;
                    ++destArrayIndex;
                }

                if (managedByList != null)
                {
                    managedByList.CopyTo(managedByDNs, destArrayIndex);
                }
            }

            string managerDN = (string)AdmSearchResult.ExtractValue(searchResult, "manager");

            var secretariesDNList = AdmSearchResult.ExtractValues(searchResult, "secretary");
            string[] secretaryDNs = null;
            // A missing secretary attribute leaves null instead of an empty array.
            if (secretariesDNList != null)
            {
                secretaryDNs = new string[secretariesDNList.Count];
                secretariesDNList.CopyTo(secretaryDNs, 0);
            }

            string assistantDN = (string)AdmSearchResult.ExtractValue(searchResult, "assistant");


            // A result with no object classes or no DN yields no object, so the caller leaves that
            // DN unresolved.
            if (objectClasses == null || objectClasses.Count == 0)
            {
                return null;
            }

            if (dnFromResult == null)
            {
                return null;
            }


            var schema = ServiceDirectorySchemaProvider.Schema;

            ObjectClass mainObjectClass;
            try
            {
                // When GetMainObjectClass throws DirectorySchemaItemNotFoundException, only the
                // last listed objectClass value is tried against the schema.
                mainObjectClass = schema.GetQueries().GetMainObjectClass(objectClasses.ToArray());
            }
            catch (DirectorySchemaItemNotFoundException)
            {
                mainObjectClass = schema.TryGetObjectClass(objectClasses[objectClasses.Count - 1]);
                if (mainObjectClass == null)
                {
                    // Corresponding schema item is not found.
                    // This could take place after Adaxes was upgraded
                    // and schema was not upgraded.
                    // Silently skip the found object.

                    return null;
                }
            }


            // The object stores the schema GUID of the main class, not the class names.
            return new SecurableObject(
                dnFromResult, mainObjectClass.Guid, objectSid,
                ownerSid, groupSid, managedByDNs, managerDN,
                secretaryDNs, assistantDN
            );
        }


        /// <summary>
        /// Tries a plain DN first; if that fails, accepts an extended DN string and keeps only its
        /// DN part. Any other unparsable string rethrows the original InvalidDNException with its
        /// stack intact, because the bare throw is used.
        /// </summary>
        static DN ParseDN(string dnAsStringFromDirectory)
        {
            DN dn;
            try
            {
                dn = new DN(dnAsStringFromDirectory);
            }
            catch (InvalidDNException)
            {
                // backward compatibility with Adaxes 5.7 or earlier:
                ExtendedDN extendedDN;
                if (ExtendedDN.TryParse(dnAsStringFromDirectory, out extendedDN))
                {
                    return new DN(extendedDN.DN);
                }

                throw;
            }

            return dn;
        }
    }
}
