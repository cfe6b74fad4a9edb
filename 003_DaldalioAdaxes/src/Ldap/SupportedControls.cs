/*
 * OIDs of LDAP request controls, as a server lists them in its root DSE supportedControl
 * attribute. A control is attached to a request by its OID to change how the server handles it, as
 * with paging, sorting, showing deleted objects or deleting a subtree.
 */
namespace Daldalio.Adaxes.Ldap
{
    public static class SupportedControls
    {
        // Direct Oid Controls
        public const string AttributeScopeQueryControl = "1.2.840.113556.1.4.1504";
		/// <summary>
		/// With paged results, the server returns a search in pages along with a cookie; the client
		/// sends the cookie back to fetch each next page, until the cookie comes back empty.
		/// </summary>
		public const string PagedSearchControl = "1.2.840.113556.1.4.319";

        // Extended Controls
        public const string SearchOptionsControl = "1.2.840.113556.1.4.1340";
        public const string SDFlagsControl = "1.2.840.113556.1.4.801";
        public const string SortControl = "1.2.840.113556.1.4.473";
        public const string NotificationControl = "1.2.840.113556.1.4.528";
        /// <summary>
        /// This control is needed to see objects in Deleted Objects, whose names carry the DEL:
        /// marker from LdapConstants.
        /// </summary>
        public const string ShowDeletedControl = "1.2.840.113556.1.4.417";
        public const string LazyCommitControl = "1.2.840.113556.1.4.619";
        public const string DirSyncControl = "1.2.840.113556.1.4.841";
        public const string ExtendedDNControl = "1.2.840.113556.1.4.529";
        public const string TreeDeleteControl = "1.2.840.113556.1.4.805";
        public const string CrossDomainMoveTargetControl = "1.2.840.113556.1.4.521";
        public const string GetStatControl = "1.2.840.113556.1.4.970";
        public const string VerifyNameControl = "1.2.840.113556.1.4.1338";
        public const string RespsortControl = "1.2.840.113556.1.4.474";
        public const string DomainScopeControl = "1.2.840.113556.1.4.1339";
        public const string PermissiveModifyControl = "1.2.840.113556.1.4.1413";
        /// <summary>
        /// Virtual list view asks for a window of a sorted result, so it needs the sort control as
        /// well; the server answers with the response control on the next line.
        /// </summary>
        public const string VlvRequestControl = "2.16.840.1.113730.3.4.9";
		public const string VlsResponseControl = "2.16.840.1.113730.3.4.10";
		public const string QuotaControl = "1.2.840.113556.1.4.1852";
        public const string RangeOptionControl = "1.2.840.113556.1.4.802";
        public const string ShutdownNotifyControl = "1.2.840.113556.1.4.1907";
        public const string RangeRetrievalNoerrControl = "1.2.840.113556.1.4.1948";
        public const string ForceUpdateControl = "1.2.840.113556.1.4.1974";
        public const string RodcDcpromoControl = "1.2.840.113556.1.4.1341";
        public const string DNInputControl = "1.2.840.113556.1.4.2026";
        public const string PolicyHintsDeprecated = "1.2.840.113556.1.4.2066";
        public const string PolicyHints = "1.2.840.113556.1.4.2239";
    }
}
