/*
 * Shared LDAP values: well-known ports and their host suffixes, standard filters and attribute
 * selectors, Boolean syntax strings, paging limits, relative names of common directory containers,
 * and the markers appended to deleted or conflicting object names.
 */
using System.DirectoryServices.Protocols;

namespace Daldalio.Adaxes.Ldap
{
    public static class LdapConstants
    {
        /// <summary>
        /// Each port pairs with a suffix constant below, so host + GlobalCatalogPortSuffix gives
        /// "dc1:3268"; change both members of a pair together.
        /// </summary>
        public const int DefaultPort = 389;
        public const int DefaultSecurePort = 636;
        public const int GlobalCatalogPort = 3268;
        public const int GlobalCatalogSecurePort = 3269;
        public const string StandardPortSuffix = ":389";
        public const string SecurePortSuffix = ":636";
        public const string GlobalCatalogPortSuffix = ":3268";
        public const string GlobalCatalogSecurePortSuffix = ":3269";

        /// <summary>
        /// Every entry has an objectClass, so this filter matches all objects, while the negated
        /// form below matches none.
        /// </summary>
        public const string DefaultFilter = "(objectClass=*)";
        public const string NoObjectsFilter = "(!(objectClass=*))";
        public const string DefaultSchemaFilter = "(objectClass=subSchema)";

        public const string AllUserAttributes = "*";
        /// <summary>
        /// The selector 1.1 asks the server for no attributes, only entry names.
        /// </summary>
        public const string NoAttributes = "1.1";

        public const string RootDse = "";

        public const string BooleanTrue = "TRUE";
        public const string BooleanFalse = "FALSE";

        public const string DefaultFirstSiteName = "Default-First-Site-Name";

        public const int DefaultSearchPageSize = 500;
        /// <summary>
        /// Active Directory's default MaxPageSize policy is 1000 entries, so 999 stays under it.
        /// </summary>
        public const int MaxSearchPageSize = 999;

        // RDN prefixes
        public const string SitesRdn = "cn=Sites";
        public const string PartitionsRdn = "cn=Partitions";
        public const string ServicesRdn = "cn=Services";
        public const string SystemRdn = "cn=System";
        public const string ExchangeRdn = "cn=Microsoft Exchange";
        public const string DeletedObjectsContainerRdn = "cn=Deleted Objects";
        public const string ConfigurationPartitionRdn = "cn=Configuration";
        public const string SchemaPartitionRdn = "cn=Schema";

        // Adaxes
        public const string AdaxesPropertyNamePrefix = "adm-";

        // deleted object
        public const string DeletedObjectRdnValueSuffix = "\nDEL:";
        /// <summary>
        /// A deleted object's RDN value gets a line feed, DEL: and its GUID appended; in DN string
        /// form the line feed is escaped as \0A, which is why each marker has two forms.
        /// </summary>
        public const string DeletedObjectRdnSuffix = "\\0ADEL:";

        // conflicted object
        public const string ConflictedObjectRdnValueSuffix = "\nCNF:";
        public const string ConflictedObjectRdnSuffix = "\\0ACNF:";

        // used to store id of a deleted/modified object
        public const string ObjectIdRdnValueSuffix = "\nUID:";
        public const string ObjectIdRdnSuffix = "\\0AUID:";
    }
}
