/*
 * Maps C# identifiers to the literal LDAP attribute name strings that are sent to and read from
 * the directory. These include standard Active Directory schema names, msExch-, msRTCSIP- and
 * msRADIUS-style names, rootDSE operation names, a large family of adm- prefixed names, and a few
 * strings that are not schema names at all. Every member except the seven collections at the end
 * is a compile-time string constant, so the class holds no state and needs no call order. The
 * collections are built once, during static initialization, purely from those constants, and each
 * sorts a subset of names into one group.
 */
using System;
using System.Collections.Generic;

namespace Daldalio.Adaxes.Ldap
{
	/// <summary>
	/// Provides constants for commonly used Active Directory attributes.
	/// </summary>
	public static class AttributeNames
	{
		/// <summary>
		/// Members are const, so each value is copied into every assembly that references it when
		/// that assembly is built. Changing a string here without rebuilding its callers leaves
		/// them sending the old text. The value, not the C# name, is what reaches the directory,
		/// and both names and values follow several casing styles, so find an existing entry by
		/// searching for its value. LDAP servers match attribute names regardless of case, but
		/// plain C# string equality is ordinal, so casing matters only where code compares these
		/// strings itself.
		/// </summary>
		public const string AddressBookRoots = "addressBookRoots";
		public const string AdminDescription = "adminDescription";
		public const string AdminDisplayName = "adminDisplayName";
		/// <summary>
		/// anr is the ambiguous name resolution pseudo-attribute. A filter such as (anr=smith) is
		/// expanded by the server into an OR over a server-defined set of naming attributes. It is
		/// not stored on objects, so listing it among the attributes a search should return yields
		/// no values; it has meaning only inside a filter.
		/// </summary>
		public const string Anr = "anr";
		/// <summary>
		/// The constant's name says AppliedTo while its value is appliesTo. Filters and result
		/// lookups work with the value, so search results carry appliesTo. On control access right
		/// objects it is multi-valued, and each value is a GUID string naming a class the right
		/// applies to.
		/// </summary>
		public const string AppliedTo = "appliesTo";
		public const string Assistant = "assistant";
		public const string AttributeSecurityGuid = "attributeSecurityGUID";
		/// <summary>
		/// The names here ending in BL are back-link halves of linked attribute pairs. That
		/// includes queryPolicyBL, serverReferenceBL, siteObjectBL, the msDS-...BL names, homeMDBBL
		/// and msDS-RevealedListBL. The directory fills a back link from the forward links on other
		/// objects that point at this one. These names can therefore be read and used in filters,
		/// but a write to them is rejected; change the forward link on the other object instead.
		/// </summary>
		public const string BridgeheadServerListBL = "bridgeheadServerListBL";
		public const string BytesPerMinute = "bytesPerMinute";
		public const string CN = "cn";
		public const string CarLicense = "carLicense";
		public const string Company = "company";
		public const string CountryCode = "countryCode";
		public const string C = "c";
		public const string Comment = "comment";
		public const string DC = "dc";
		public const string DefaultPriority = "defaultPriority";
		public const string DistinguishedName = "distinguishedName";
		public const string Description = "description";
		public const string DestinationIndicator = "destinationIndicator";
		public const string DisplayName = "displayName";
		public const string DisplayNamePrintable = "displayNamePrintable";
		public const string DN = "dn";
		public const string DomainID = "domainID";
		public const string DocumentAuthor = "documentAuthor";
		public const string DocumentIdentifier = "documentIdentifier";
		public const string DocumentLocation = "documentLocation";
		public const string DocumentPublisher = "documentPublisher";
		public const string DocumentTitle = "documentTitle";
		public const string DocumentVersion = "documentVersion";
		public const string DriverName = "driverName";
		public const string DriverVersion = "driverVersion";
		public const string Host = "host";
		public const string Info = "info";
		public const string Initials = "initials";
		/// <summary>
		/// instanceType is a bit field maintained by the server. Bit 0x1 marks the head of a naming
		/// context, which is how partition roots are told apart from ordinary objects, so test bits
		/// rather than comparing the whole value.
		/// </summary>
		public const string InstanceType = "instanceType";
		public const string InternationalIsdnNumber = "internationalISDNNumber";
		public const string LabeledUri = "labeledURI";
		public const string LocaleId = "localeID";
		public const string MachineRole = "machineRole";
		/// <summary>
		/// Prefixes are written as the schema writes them, so mS-DS-, msDS-, msds- and msDs- all
		/// occur in values. The constant names mix MsDs, MSDS and Msds as well.
		/// mS-DS-ConsistencyGuid and mS-DS-ConsistencyChildCount keep the mS-DS- form. The guid one
		/// is an octet-string attribute, so its values arrive as byte arrays and are not parsed as
		/// text.
		/// </summary>
		public const string MsDsConsistencyChildCount = "mS-DS-ConsistencyChildCount";
		public const string MsDsConsistencyGuid = "mS-DS-ConsistencyGuid";
		public const string MsDsDefaultNamingContextBL = "msDS-DefaultNamingContextBL";
		public const string MsDsDisableForInstancesBL = "msDS-DisableForInstancesBL";
		public const string MsDsEnabledFeatureBL = "msDS-EnabledFeatureBL";
		public const string MsDsMembersForAzRoleBL = "msDS-MembersForAzRoleBL";
		public const string MsDsNonMembersBL = "msDS-NonMembersBL";
		public const string MsDsServiceAccountBL = "msDS-ServiceAccountBL";
		/// <summary>
		/// msDS-SupportedEncryptionTypes is an integer whose bits select the Kerberos encryption
		/// types for an account. To change one type, set or clear that bit in the value already
		/// stored; writing a fresh number changes every type at once.
		/// </summary>
		public const string MsDsSupportedEncryptionTypes = "msDS-SupportedEncryptionTypes";        
		public const string MsDsDelegatedMSAState = "msDS-DelegatedMSAState";
		public const string MsDsManagedAccountPrecededByLink = "msDS-ManagedAccountPrecededByLink";
		public const string MsDsSupersededManagedServiceAccountLink = "msDS-SupersededManagedServiceAccountLink";
		/// <summary>
		/// SID-valued attributes come back from LDAP as binary SID structures, not as S-1-5-...
		/// text. This covers mS-DS-CreatorSID, objectSid, SIDHistory and the msExch...Sid names
		/// here. System.Security.Principal.SecurityIdentifier built from the bytes at offset 0
		/// gives the string form. A filter on such an attribute has to use the escaped byte form,
		/// although for objectSid Active Directory also accepts the string SID directly.
		/// </summary>
		public const string MSDSCreatorSid = "mS-DS-CreatorSID";
		/// <summary>
		/// objectGuid and the other octet-string GUID attributes hold 16 bytes. Active Directory
		/// stores them in the byte order that Guid.ToByteArray produces, so new Guid(bytes) gives
		/// the usual text form. A filter must spell the raw bytes out one by one. For example, a
		/// value whose first byte is 0xA1 starts with \a1 in the escaped filter value, not with the
		/// first characters of the GUID text.
		/// </summary>
		public const string MSExchDisabledArchiveGuid = "msExchDisabledArchiveGUID";
		public const string MSExchEdgeSyncSourceGuid = "msExchEdgeSyncSourceGuid";
		public const string MSExchForeignGroupSid = "msExchForeignGroupSID";
		public const string MSExchImmutableSid = "msExchImmutableSid";
		public const string MSExchOnPremiseObjectGuid = "msExchOnPremiseObjectGuid";
		public const string MSExchOnPremisesOrganizationGuid = "msExchOnPremisesOrganizationGuid";
		public const string MSExchPreviousAccountSid = "msExchPreviousAccountSid";        
		public const string MsExchCoManagedByLink = "msExchCoManagedByLink";
		/// <summary>
		/// name holds the relative distinguished name value and cannot be changed by an ordinary
		/// modify. A rename goes through a modify-DN operation. After it, the server updates name,
		/// the class's RDN attribute and distinguishedName together.
		/// </summary>
		public const string Name = "name";
		public const string NetbootGuid = "netbootGUID";
		public const string Notes = "notes";
		/// <summary>
		/// The value is spelled ntSecurityDescriptor, while the schema spells it
		/// nTSecurityDescriptor; LDAP ignores the difference. The security descriptor flags control
		/// picks which parts (owner, group, DACL, SACL) a read returns or a write replaces. Without
		/// that control the server works on all four parts, and the SACL part needs the security
		/// privilege.
		/// </summary>
		public const string NTSecurityDescriptor = "ntSecurityDescriptor";
		/// <summary>
		/// nTMixedDomain on the domain head is 1 while the domain is in mixed mode and 0 after it
		/// has left. The change only goes one way, so code may treat 0 as final.
		/// </summary>
		public const string NTMixedDomain = "nTMixedDomain";
		public const string O = "o";
		/// <summary>
		/// objectCategory is a single DN value, while objectClass lists every class in the object's
		/// inheritance chain; a user reads back as top, person, organizationalPerson, user. A
		/// filter may give a short category name such as (objectCategory=person), which the server
		/// expands to the class's default category DN. Combining objectCategory=person with
		/// objectClass=user selects user accounts and leaves out contacts, which share the person
		/// category.
		/// </summary>
		public const string ObjectCategory = "objectCategory";
		/// <summary>
		/// objectClass is one of the four names in RangeNotSupportAttributes at the end of the
		/// class. That set uses the default, case-sensitive comparer, so only this exact spelling,
		/// objectClass, matches it there.
		/// </summary>
		public const string ObjectClass = "objectClass";
		/// <summary>
		/// The value is spelled objectGuid, while the schema writes objectGUID. Directory matching
		/// and the OrdinalIgnoreCase sets at the end ignore the difference, but an ordinal
		/// comparison against the schema spelling does not match.
		/// </summary>
		public const string ObjectGuid = "objectGuid";
		public const string ObjectSid = "objectSid";
		/// <summary>
		/// otherWellKnownObjects and wellKnownObjects use the DN-with-binary syntax. Each value is
		/// a string made of B, a length, a hex field and a DN, separated by colons. Split at the
		/// third colon to take the DN, since the DN itself may contain further colons.
		/// </summary>
		public const string OtherWellKnownObjects = "otherWellKnownObjects";
		public const string OtherMailbox = "otherMailbox";
		/// <summary>
		/// owner is the only name in AttributesToIgnore. That set compares with OrdinalIgnoreCase,
		/// so Owner, OWNER and owner all find the same entry. Ignoring another name needs only one
		/// more element in that set's initializer.
		/// </summary>
		public const string Owner = "owner";
		/// <summary>
		/// parentGUID is a constructed attribute: the server computes it on each read. It must be
		/// named explicitly in a search's attribute list and does not appear when all attributes
		/// are requested with *.
		/// </summary>
		public const string ParentGuid = "parentGUID";
		public const string PartialAttributeDeletionList = "partialAttributeDeletionList";
		public const string PartialAttributeSet = "partialAttributeSet";
		public const string PrimaryInternationalIsdnNumber = "primaryInternationalISDNNumber";
		public const string PhysicalLocationObject = "physicalLocationObject";
		public const string PortName = "portName";
		public const string PreferredDeliveryMethod = "preferredDeliveryMethod";
		public const string PreferredLanguage = "preferredLanguage";
		public const string PrintAttributes = "printAttributes";
		public const string PrintBinNames = "printBinNames";
		public const string PrintCollate = "printCollate";
		public const string PrintColor = "printColor";
		public const string PrintDuplexSupported = "printDuplexSupported";
		public const string PrintEndTime = "printEndTime";
		public const string PrintFormName = "printFormName";
		public const string PrintKeepPrintedJobs = "printKeepPrintedJobs";
		public const string PrintLanguage = "printLanguage";
		public const string PrintMACAddress = "printMACAddress";
		public const string PrintMaxCopies = "printMaxCopies";
		public const string PrintMaxResolutionSupported = "printMaxResolutionSupported";
		public const string PrintMaxXExtent = "printMaxXExtent";
		public const string PrintMaxYExtent = "printMaxYExtent";
		public const string PrintMediaReady = "printMediaReady";
		public const string PrintMediaSupported = "printMediaSupported";
		public const string PrintMemory = "printMemory";
		public const string PrintMinXExtent = "printMinXExtent";
		public const string PrintMinYExtent = "printMinYExtent";
        public const string PrintNetworkAddress = "printNetworkAddress";
		public const string PrintNotify = "printNotify";
		public const string PrintNumberUp = "printNumberUp";
		public const string PrintOrientationsSupported = "printOrientationsSupported";
		public const string PrintOwner = "printOwner";
		public const string PrintPagesPerMinute = "printPagesPerMinute";
		public const string PrintRate = "printRate";
		public const string PrintRateUnit = "printRateUnit";
		public const string PrintSeparatorFile = "printSeparatorFile";
		public const string PrintShareName = "printShareName";
		public const string PrintSpooling = "printSpooling";
		public const string PrintStaplingSupported = "printStaplingSupported";
		public const string PrintStartTime = "printStartTime";
		public const string PrintStatus = "printStatus";
		public const string Priority = "priority";
		public const string PrimaryTelexNumber = "primaryTelexNumber";
		public const string RegisteredAddress = "registeredAddress";
		public const string QueryPolicyBL = "queryPolicyBL";
		/// <summary>
		/// repsFrom and repsTo are binary replication structures kept on naming-context heads, one
		/// value per replication partner. They change as replication runs, so values read once go
		/// stale; the msDS-NCRepl... names further down give the same information as XML text.
		/// </summary>
		public const string RepsFrom = "repsFrom";
		public const string RepsTo = "repsTo";
		public const string RoomNumber = "roomNumber";
		/// <summary>
		/// The value SIDHistory differs in case from the schema's sIDHistory, which only an ordinal
		/// comparison notices. The attribute is multi-valued and binary, one SID per value, so each
		/// value needs the same byte handling as objectSid.
		/// </summary>
		public const string SidHistory = "SIDHistory";
		public const string SiteFolderGuid = "siteFolderGUID";
		public const string SiteGuid = "siteGUID";
		public const string ServerReferenceBL = "serverReferenceBL";
		public const string SiteObjectBL = "siteObjectBL";
		/// <summary>
		/// subRefs on a naming-context head lists the DNs of child naming contexts below it. A
		/// subtree search from that head reaches those children as referrals rather than as local
		/// results.
		/// </summary>
		public const string SubRefs = "subRefs";
		/// <summary>
		/// rDNAttID is read from classSchema objects and names the attribute that forms the RDN for
		/// that class, such as cn for users or ou for organizational units. Building a child DN
		/// from it, rather than assuming CN=, gives the right prefix for classes that use other RDN
		/// attributes.
		/// </summary>
		public const string RdnAttId = "rDNAttID";
		public const string SchemaNamingContext = "schemaNamingContext";
		public const string Department = "department";
		public const string DepartmentNumber = "departmentNumber";
		/// <summary>
		/// memberOf is the back link of a group's member attribute. Membership therefore changes by
		/// writing member on the group, never memberOf on the member. memberOf lists direct groups
		/// only and leaves out the primary group, which is held as primaryGroupID; tokenGroups or
		/// msds-memberOfTransitive give nested and primary groups as well.
		/// </summary>
		public const string MemberOf = "memberOf";
		/// <summary>
		/// Large member lists come back in windows. With a server limit of 1500 values, the first
		/// reply names the attribute member;range=0-1499 and holds only that slice, and the next
		/// request asks for member;range=1500-*. The last window ends in * instead of a number.
		/// Code that reads member by its plain name must follow these windows, or it sees a
		/// truncated list.
		/// </summary>
		public const string Member = "member";
		/// <summary>
		/// tokenGroups and its GlobalAndUniversal and NoGCAcceptable forms are constructed. The
		/// server computes the full transitive SID list, primary group included, and answers only
		/// when the search scope is base on the object itself. A one-level or subtree search that
		/// asks for them gets no usable values. These three names, with objectClass, make up
		/// RangeNotSupportAttributes.
		/// </summary>
		public const string TokenGroups = "tokenGroups";
		public const string TokenGroupsGlobalAndUniversal = "tokenGroupsGlobalAndUniversal";
		public const string TokenGroupsNoGCAcceptable = "tokenGroupsNoGCAcceptable";
		/// <summary>
		/// The three msds-tokenGroupNames values use a lowercase msds- prefix, while most other
		/// names here use msDS-. Like tokenGroups they are constructed, but they return group DNs
		/// rather than binary SIDs, and they are not in RangeNotSupportAttributes.
		/// </summary>
		public const string MsdsTokenGroupNames = "msds-tokenGroupNames";
		public const string MsdsTokenGroupNamesGlobalAndUniversal = "msds-tokenGroupNamesGlobalAndUniversal";
		public const string MsdsTokenGroupNamesNoGCAcceptable = "msds-tokenGroupNamesNoGCAcceptable";
		/// <summary>
		/// primaryGroupID holds only a relative identifier, not a full SID or DN. The group it
		/// names is the one whose objectSid is the domain SID followed by that number.
		/// primaryGroupToken, read on a group as a constructed attribute, returns the same number,
		/// so matching the two finds the group.
		/// </summary>
		public const string PrimaryGroupId = "primaryGroupID";
		public const string PrimaryGroupToken = "primaryGroupToken";
		public const string RidManagerReference = "rIDManagerReference";
		public const string RightsGuid = "rightsGuid";
		public const string Keywords = "keywords";
		public const string ServiceDnsName = "serviceDNSName";
		public const string ServiceDnsNameType = "serviceDNSNameType";
		public const string ServiceBindingInformation = "serviceBindingInformation";
		public const string ServiceClassName = "serviceClassName";
		/// <summary>
		/// servicePrincipalName is multi-valued, and each value has the form service/host with an
		/// optional port and name. Add a single value to an account with an LDAP add of that value;
		/// a replace would drop the account's other SPNs.
		/// </summary>
		public const string ServicePrincipalName = "servicePrincipalName";
		public const string ShowInAdvancedViewOnly = "showInAdvancedViewOnly";
		public const string TelexNumber = "telexNumber";
        public const string TeletexTerminalIdentifier = "teletexTerminalIdentifier";
		public const string Vendor = "vendor";
		public const string VersionNumber = "versionNumber";
		public const string VersionNumberHI = "versionNumberHi";
		public const string VersionNumberLO = "versionNumberLo";
		public const string WellKnownObjects = "wellKnownObjects";
		/// <summary>
		/// directReports is the back link of manager: setting a user's manager puts that user into
		/// the manager's directReports. The list changes only through manager. The same pairing
		/// holds for managedBy and managedObjects further down.
		/// </summary>
		public const string DirectReports = "directReports";
		/// <summary>
		/// whenCreated and whenChanged use generalized-time text in UTC, such as yyyyMMddHHmmss.0Z,
		/// not the 64-bit interval integers of attributes like pwdLastSet. Neither appears in
		/// TimestampAttributes. whenChanged is set locally by each controller rather than
		/// replicated as one value, so different controllers can report different times.
		/// </summary>
		public const string WhenCreated = "whenCreated";
		public const string WhenChanged = "whenChanged";
		public const string WbemPath = "wbemPath";
		public const string Uid = "uid";
		/// <summary>
		/// uSNCreated and uSNChanged are update sequence numbers local to the answering domain
		/// controller, so one object has different values on different controllers. A delta read
		/// stores that controller's highestCommittedUSN from the rootDSE, then next time asks for
		/// uSNChanged greater than it. This only holds while talking to the same controller; a
		/// different server needs a full read.
		/// </summary>
		public const string UsnCreated = "uSNCreated";
		public const string UsnChanged = "uSNChanged";
		public const string UsnDsaLastObjRemoved = "uSNDSALastObjRemoved";
		public const string UsnLastObjRem = "uSNLastObjRem";
		/// <summary>
		/// The value USNIntersite starts with capitals, unlike the other uSN names; only an ordinal
		/// comparison sees the difference.
		/// </summary>
		public const string UsnIntersite = "USNIntersite";
		public const string UsnSource = "uSNSource";
		public const string Url = "Url";
		public const string UserPrincipalName = "userPrincipalName";
		/// <summary>
		/// unicodePwd is write-only, and reads return no value. The new password must be wrapped in
		/// double quotes and encoded as UTF-16LE bytes, and the connection must be encrypted. An
		/// administrative reset is a single replace. A user's own change is a delete of the old
		/// quoted value plus an add of the new one in the same modify request.
		/// </summary>
		public const string UnicodePwd = "unicodePwd";
		public const string UserSharedFolder = "userSharedFolder";
		public const string UserSharedFolderOther = "userSharedFolderOther";
		/// <summary>
		/// uPNSuffixes is multi-valued and is read from the Partitions container in the
		/// configuration naming context. It lists suffixes beyond the forest's DNS domain names.
		/// The full set of suffixes usable in userPrincipalName, whose values have the form
		/// name@suffix, is these values plus the domains' dnsRoot values.
		/// </summary>
		public const string UpnSuffixes = "uPNSuffixes";
		/// <summary>
		/// createTimeStamp and modifyTimeStamp are the standard LDAP operational names. Active
		/// Directory computes them from whenCreated and whenChanged, so they carry the same times
		/// in the same generalized-time syntax.
		/// </summary>
		public const string CreateTimeStamp = "createTimeStamp";
		public const string NonSecurityMember = "nonSecurityMember";
		public const string UniqueMember = "uniqueMember";
		public const string PreferredOU = "preferredOU";
		/// <summary>
		/// isDeleted and isRecycled are visible only when the search carries the show-deleted
		/// control; ordinary searches skip deleted objects entirely. lastKnownParent and
		/// msDS-LastKnownRDN, declared further down, record where the object lived and its old RDN
		/// value.
		/// </summary>
		public const string IsDeleted = "isDeleted";
		public const string IsRecycled = "isRecycled";
		public const string ObjectVersion = "objectVersion";
		/// <summary>
		/// trustPartner, trustType, trustDirection and trustAttributes are read from trustedDomain
		/// objects. trustDirection is 1 for inbound, 2 for outbound and 3 for both ways.
		/// trustAttributes is a bit field, so test single bits rather than comparing the whole
		/// value.
		/// </summary>
		public const string TrustPartner = "trustPartner";
		public const string TrustType = "trustType";
		public const string TrustDirection = "trustDirection";
		public const string TrustAttributes = "trustAttributes";
		/// <summary>
		/// lDAPAdminLimits is multi-valued, and each value on a query policy object is a name=value
		/// string. Find a limit by splitting each value at the first equals sign. For example,
		/// MaxPageSize=1000 gives the name MaxPageSize and the integer 1000.
		/// </summary>
		public const string LdapAdminLimits = "lDAPAdminLimits";
		/// <summary>
		/// The names from here to oMObjectClass are read from attributeSchema and classSchema
		/// entries. schemaIDGUID is the 16-byte GUID that access control entries use to name an
		/// attribute or class. In linkID, a forward link has an even number and its back link that
		/// number plus one, so a forward link with linkID 100 pairs with a back link of 101.
		/// Attributes without linkID are not linked.
		/// </summary>
		public const string SchemaIdGuid = "schemaIDGUID";
		public const string SchemaVersion = "schemaVersion";
		public const string AttributeSyntax = "attributeSyntax";
		/// <summary>
		/// attributeSyntax, an OID string, and oMSyntax, an integer, together set an attribute's
		/// value type; neither alone is always enough. DN-with-binary and DN-with-string share both
		/// values and are told apart only by oMObjectClass.
		/// </summary>
		public const string OMSyntax = "oMSyntax";
		public const string IsDefunct = "isDefunct";
		public const string LinkId = "linkID";
		/// <summary>
		/// searchFlags on attributeSchema entries is a bit field. 0x1 marks the attribute as
		/// indexed, and other bits control features such as confidentiality and keeping the value
		/// when an object is deleted. Test single bits rather than comparing the whole number.
		/// </summary>
		public const string SearchFlags = "searchFlags";
		public const string Secretary = "secretary";
		public const string SystemFlags = "systemFlags";
		/// <summary>
		/// rangeLower and rangeUpper bound string length, integer value or binary size, depending
		/// on the attribute's syntax. When they are absent the schema sets no bound. For example, a
		/// string attribute with rangeUpper 64 rejects a 65-character value.
		/// </summary>
		public const string RangeLower = "rangeLower";
		public const string RangeUpper = "rangeUpper";
		/// <summary>
		/// isMemberOfPartialAttributeSet set to TRUE means the attribute is copied to global
		/// catalogs. A global catalog search can only return or filter on attributes that carry
		/// this flag.
		/// </summary>
		public const string IsMemberOfPartialAttributeSet = "isMemberOfPartialAttributeSet";
		public const string OMObjectClass = "oMObjectClass";
        public const string ModifyTimeStamp = "modifyTimeStamp";
        /// <summary>
        /// ldapSyntaxes through ditStructureRules are read from the subschema entry whose DN the
        /// rootDSE's subschemaSubentry gives, not from schema objects. Each value is one
        /// parenthesised definition, for example one attributeTypes value per attribute.
        /// extendedAttributeInfo and extendedClassInfo are Active Directory additions on that same
        /// entry and must be requested by name.
        /// </summary>
        public const string LdapSyntaxes = "ldapSyntaxes";
		public const string AttributeTypes = "attributeTypes";
		public const string ObjectClasses = "objectClasses";
		public const string MatchingRules = "matchingRules";
		public const string MatchingRuleUse = "matchingRuleUse";
		public const string DitContentRules = "ditContentRules";
		public const string NameForms = "nameForms";
		public const string DitStructureRules = "ditStructureRules";
		public const string ExtendedAttributeInfo = "extendedAttributeInfo";
		public const string ExtendedClassInfo = "extendedClassInfo";
		/// <summary>
		/// lDAPDisplayName on schema objects is the name used in filters and in this class's
		/// values. The cn of the same schema object is a different, hyphenated name, so a lookup of
		/// a schema entry by name searches lDAPDisplayName.
		/// </summary>
		public const string LdapDisplayName = "lDAPDisplayName";
		public const string L = "l";
		public const string DefaultGroup = "defaultGroup";
		/// <summary>
		/// Many names in this run, with defaultNamingContext, schemaNamingContext, namingContexts,
		/// dnsHostName and the functionality levels among them, are rootDSE attributes. They are
		/// read with a base-scope search on the empty DN before the client knows any naming
		/// context. Every rootDSE value is a string, so numbers such as domainFunctionality arrive
		/// as digit text and need parsing.
		/// </summary>
		public const string DefaultNamingContext = "defaultNamingContext";
		public const string ConfigurationNamingContext = "configurationNamingContext";
		public const string RootDomainNamingContext = "rootDomainNamingContext";
		public const string SupportedLdapPolicies = "supportedLdapPolicies";
		public const string SupportedCapabilities = "supportedCapabilities";
		/// <summary>
		/// dsServiceName on the rootDSE is the DN of the answering controller's NTDS Settings
		/// object. Its parent is the server object, whose dnsHostName gives the controller's host
		/// name.
		/// </summary>
		public const string DSServiceName = "dsServiceName";
		public const string DsaSignature = "dSASignature";
		public const string DnsHostName = "dnsHostName";
		/// <summary>
		/// dnsRoot is read from a crossRef object in the Partitions container, not from the domain
		/// head. It holds the domain's DNS name, so converting a domain DN to a DNS name can look
		/// it up by nCName instead of rewriting DC= components.
		/// </summary>
		public const string DnsRoot = "dnsRoot";
		public const string LdapServiceName = "ldapServiceName";
		public const string ServerName = "serverName";
		/// <summary>
		/// isSynchronized and isGlobalCatalogReady come back as the text TRUE or FALSE, so they
		/// need a case-insensitive string comparison or Boolean.Parse, not an integer test.
		/// </summary>
		public const string IsSynchronized = "isSynchronized";
		public const string IsGlobalCatalogReady = "isGlobalCatalogReady";
		public const string DomainFunctionality = "domainFunctionality";
		public const string ForestFunctionality = "forestFunctionality";
		/// <summary>
		/// fSMORoleOwner is the DN of the NTDS Settings object of the controller holding a role. It
		/// is read on the domain head, the RID manager object, the infrastructure object, the
		/// schema container or the Partitions container, depending on the role. The holding server
		/// is the parent of that DN.
		/// </summary>
		public const string FsmoRoleOwner = "fSMORoleOwner";
		public const string DomainControllerFunctionality = "domainControllerFunctionality";
		public const string HighestCommittedUsn = "highestCommittedUSN";
		public const string AltServer = "altServer";
		public const string SubschemaSubentry = "subschemaSubentry";
		public const string NamingContexts = "namingContexts";
		/// <summary>
		/// supportedControl, supportedExtension and supportedCapabilities hold OID strings. Before
		/// sending a control marked critical, look for its OID among these values, because a server
		/// rejects a critical control it does not support.
		/// </summary>
		public const string SupportedControl = "supportedControl";
		public const string SupportedExtension = "supportedExtension";
		public const string SupportedFeatures = "supportedFeatures";
		public const string SupportedSaslMechanisms = "supportedSaslMechanisms";
		public const string SupportedLdapVersion = "supportedLDAPVersion";
		/// <summary>
		/// possSuperiors with systemPossSuperiors list the classes that may contain objects of a
		/// class. mayContain with systemMayContain, and mustContain with systemMustContain, split
		/// optional and required attributes the same way. The system halves cannot change after the
		/// class is created. Inherited lists are not copied onto subclasses, so a full answer reads
		/// both halves and walks subClassOf and auxiliaryClass up the chain.
		/// </summary>
		public const string PossSuperiors = "possSuperiors";
		public const string PossibleInferiors = "possibleInferiors";
		public const string AuxiliaryClass = "auxiliaryClass";
		public const string DefaultSecurityDescriptor = "defaultSecurityDescriptor";
		/// <summary>
		/// governsID on a class and attributeID on an attribute are dotted-decimal OID strings.
		/// They identify schema elements uniquely, while lDAPDisplayName is the name used in
		/// filters.
		/// </summary>
		public const string GovernsId = "governsID";
		public const string ObjectClassCategory = "objectClassCategory";
		public const string MustContain = "mustContain";
		public const string MayContain = "mayContain";
		public const string SubClassOf = "subClassOf";
		public const string SystemOnly = "systemOnly";
		public const string SystemPossSuperiors = "systemPossSuperiors";
		public const string SystemMayContain = "systemMayContain";
		public const string SystemMustContain = "systemMustContain";
		public const string SystemAuxiliaryClass = "systemAuxiliaryClass";
		public const string AttributeId = "attributeID";
		public const string IsSingleValued = "isSingleValued";
		/// <summary>
		/// dSHeuristics is a string on the Directory Service object in the configuration partition.
		/// Each character position in it is a separate setting, so a change to one position must
		/// keep every other position exactly as it was.
		/// </summary>
		public const string DSHeuristics = "dSHeuristics";
		public const string DSCorePropagationData = "dSCorePropagationData";
		/// <summary>
		/// currentTime is a rootDSE value in generalized time giving the answering controller's
		/// clock. Reading it gives the directory's own notion of now, independent of the client
		/// machine's clock.
		/// </summary>
		public const string CurrentTime = "currentTime";
		public const string Location = "location";
		/// <summary>
		/// lockoutDuration and lockOutObservationWindow are stored as negative counts of
		/// 100-nanosecond intervals. For 30 minutes: 30 × 60 seconds × 10^7 intervals per second =
		/// 18000000000, stored as -18000000000. The value lockOutObservationWindow keeps the
		/// schema's capital O.
		/// </summary>
		public const string LockoutDuration = "lockoutDuration";
		public const string LockOutObservationWindow = "lockOutObservationWindow";
		public const string LockoutThreshold = "lockoutThreshold";
		/// <summary>
		/// groupType is a bit field. 0x2 marks a global group, 0x4 a domain local group and 0x8 a
		/// universal group, and 0x80000000 makes the group a security group. A global security
		/// group is 0x80000002, which reads as the signed integer -2147483646, so compare with
		/// masks rather than expecting positive numbers.
		/// </summary>
		public const string GroupType = "groupType";
		/// <summary>
		/// sAMAccountName is unique within a domain. Computer accounts carry a trailing $, so a
		/// computer named WS01 has WS01$. User values longer than 20 characters are rejected.
		/// </summary>
		public const string SamAccountName = "sAMAccountName";
		/// <summary>
		/// sAMAccountType is derived by the server from the object's class and groupType and cannot
		/// be written. It is indexed, which makes it a common filter term for selecting accounts.
		/// </summary>
		public const string SamAccountType = "sAMAccountType";
		/// <summary>
		/// msDS-Behavior-Version is read from the domain head, the Partitions container and each
		/// controller's NTDS Settings object to get the domain, forest and controller functional
		/// levels as integers. The rootDSE's domainFunctionality, forestFunctionality and
		/// domainControllerFunctionality give the same numbers as text.
		/// </summary>
		public const string MsdsBehaviorVersion = "msDS-Behavior-Version";
		/// <summary>
		/// msDS-EnabledFeature lists the optional features enabled on a scope, and
		/// msDS-EnabledFeatureBL is its back link on the feature object. A feature is enabled by
		/// writing enableOptionalFeature on the rootDSE, not by writing either of these.
		/// </summary>
		public const string MsdsEnabledFeature = "msDS-EnabledFeature";
		/// <summary>
		/// The value msDs-masteredBy has a lowercase s in Ds, unlike most msDS- values here. It is
		/// a separate name from the unprefixed masteredBy declared further down.
		/// </summary>
		public const string MsdsMasteredBy = "msDs-masteredBy";
		public const string MsdsPortLdap = "msDS-PortLDAP";
		public const string MsdsPortSsl = "msDS-PortSSL";
		/// <summary>
		/// msDS-NC-Replica-Locations sits on the crossRef of an application partition and lists the
		/// NTDS Settings DNs of controllers holding a replica. Adding a DN there is what places the
		/// partition on another server.
		/// </summary>
		public const string MsdsNCReplicaLocations = "msDS-NC-Replica-Locations";
		public const string MsdsSDReferenceDomain = "msDS-SDReferenceDomain";
		/// <summary>
		/// gPCFileSysPath on a group policy container holds the UNC path of that policy's folder in
		/// SYSVOL. The directory object and the folder are the two halves of one policy.
		/// </summary>
		public const string GpcFileSysPath = "gPCFileSysPath";
		/// <summary>
		/// flags is a generic integer name whose meaning depends on the object's class. On group
		/// policy containers, bit 1 turns off the user settings and bit 2 the computer settings.
		/// </summary>
		public const string Flags = "flags";
		public const string OU = "ou";
		public const string Street = "street";
		public const string StreetAddress = "streetAddress";
		public const string St = "st";
		public const string Co = "co";
		
		// Schema updates
		public const string UpdateCachedMemberships = "updateCachedMemberships";
		/// <summary>
		/// The names from UpdateCachedMemberships through BecomeDomainMaster, and
		/// EnableOptionalFeature below, are rootDSE modify operations rather than stored
		/// attributes. A modify on the empty DN that writes one of them makes the answering
		/// controller perform the named task, such as reloading its schema cache for
		/// schemaUpdateNow. Reading them returns nothing. The written value is commonly 1, except
		/// for operations that take an argument.
		/// </summary>
		public const string BecomeInfrastructureMaster = "becomeInfrastructureMaster";
		public const string CheckPhantoms = "checkPhantoms";
		public const string FixupInheritance = "fixupInheritance";
		public const string BecomePdc = "becomePdc";
		public const string SchemaUpdateNow = "schemaUpdateNow";
		public const string RecalcHierarchy = "recalcHierarchy";
		public const string ReplicateSingleObject = "replicateSingleObject";
		public const string DoGarbageCollection = "doGarbageCollection";
		public const string BecomeSchemaMaster = "becomeSchemaMaster";
		public const string BecomeRidMaster = "becomeRidMaster";
		public const string BecomeDomainMaster = "becomeDomainMaster";
		/// <summary>
		/// maxPwdAge and minPwdAge on the domain head use the same negative 100-nanosecond encoding
		/// as lockoutDuration. For 42 days: 42 × 86400 × 10^7 = 36288000000000, stored as
		/// -36288000000000. The minimum 64-bit integer in maxPwdAge means passwords never expire.
		/// </summary>
		public const string MaxPwdAge = "maxPwdAge";
		/// <summary>
		/// accountExpires counts 100-nanosecond intervals as a 64-bit integer. Both 0 and
		/// 0x7FFFFFFFFFFFFFFF mean the account never expires, so check for these two values before
		/// converting to a date; converting the maximum value overflows.
		/// </summary>
		public const string AccountExpires = "accountExpires";
		public const string BadPasswordTime = "badPasswordTime";
		/// <summary>
		/// badPwdCount, badPasswordTime and lastLogon are kept per domain controller and not
		/// replicated, so an accurate value means reading every controller and taking the highest
		/// count or the latest time. lastLogonTimestamp is replicated, but it is only rewritten
		/// when the stored time is older than a set interval, so it can trail the real last logon
		/// by days.
		/// </summary>
		public const string BadPwdCount = "badPwdCount";
		public const string BusinessCategory = "businessCategory";
		public const string Division = "division";
		public const string EmployeeId = "employeeID";
		public const string EmployeeNumber = "employeeNumber";
		public const string EmployeeType = "employeeType";
		/// <summary>
		/// Enabled has a leading capital and no prefix, unlike the names around it. It is separate
		/// from adm-Enabled and is in none of the collections at the end.
		/// </summary>
		public const string Enabled = "Enabled";
		public const string EnableOptionalFeature = "enableOptionalFeature";
		public const string FacsimileTelephoneNumber = "facsimileTelephoneNumber";
		public const string OtherFacsimileTelephoneNumber = "otherFacsimileTelephoneNumber";
		public const string OtherTelephone = "otherTelephone";
		public const string IPPhone = "ipPhone";
		public const string OtherIPPhone = "otherIpPhone";
		public const string GenerationQualifier = "generationQualifier";
		public const string GivenName = "givenName";
		/// <summary>
		/// homeDirectory is a path and homeDrive a drive letter with a colon, such as H:. When
		/// homeDrive is set, the drive is mapped to homeDirectory at logon, so the two are normally
		/// changed together.
		/// </summary>
		public const string HomeDirectory = "homeDirectory";
		public const string HomeDrive = "homeDrive";
		public const string HomePhone = "homePhone";
		public const string OtherHomePhone = "otherHomePhone";
		public const string HomePostalAddress = "homePostalAddress";
		public const string HouseIdentifier = "houseIdentifier";
		public const string LastLogon = "lastLogon";
		public const string LastLogonTimestamp = "lastLogonTimestamp";
		public const string LastLogoff = "lastLogoff";
		public const string LastSetTime = "lastSetTime";
        /// <summary>
        /// lockoutTime holds the time of the last lockout as a 64-bit interval count, and writing 0
        /// unlocks the account. A nonzero value older than lockoutDuration means the lockout has
        /// already lapsed, even though the attribute still holds that time.
        /// </summary>
        public const string LockoutTime = "lockoutTime";
		/// <summary>
		/// logonHours is a 21-byte bitmask: 7 days × 24 hours = 168 bits, 8 bits per byte. Each bit
		/// allows logon for one hour of the week, counted in UTC, so local hours must be shifted by
		/// the time zone offset before the bits are set.
		/// </summary>
		public const string LogonHours = "logonHours";
		public const string Manager = "manager";
		/// <summary>
		/// managedBy is a single DN on groups, OUs and computers, and managedObjects is its back
		/// link on the manager. The adm-ManagedBy... constants further down are a separate family.
		/// </summary>
		public const string ManagedBy = "managedBy";
		public const string ManagedObjects = "managedObjects";
		public const string Mail = "mail";
		public const string MasteredBy = "masteredBy";
		public const string MaxStorage = "maxStorage";
		public const string MiddleName = "middleName";
		public const string MinPwdAge = "minPwdAge";
		public const string MinPwdLength = "minPwdLength";
		public const string Mobile = "mobile";
		public const string OtherMobile = "otherMobile";
		public const string Pager = "pager";
		public const string OtherPager = "otherPager";
		public const string TelephoneAssistant = "telephoneAssistant";
		public const string PriorSetTime = "priorSetTime";
		/// <summary>
		/// Writing 0 to pwdLastSet forces a password change at next logon. Writing -1 sets it to
		/// the current time, which restarts the password's age. Other written values are rejected.
		/// </summary>
		public const string PwdLastSet = "pwdLastSet";
		/// <summary>
		/// pwdProperties on the domain head is a bit field. Bit 0x1 turns on password complexity
		/// and 0x10 turns on reversible storage, so test bits with a mask rather than comparing for
		/// equality.
		/// </summary>
		public const string PwdProperties = "pwdProperties";
		public const string PwdHistoryLength = "pwdHistoryLength";
		public const string PersonalTitle = "personalTitle";
		public const string PostalAddress = "postalAddress";
		public const string PostalCode = "postalCode";
		public const string ProfilePath = "profilePath";
		public const string PhysicalDeliveryOfficeName = "physicalDeliveryOfficeName";
		public const string ScriptPath = "scriptPath";
		public const string SeeAlso = "seeAlso";
		public const string SN = "sn";
		public const string Title = "title";
		public const string TelephoneNumber = "telephoneNumber";
		public const string ThumbnailLogo = "thumbnailLogo";
		/// <summary>
		/// thumbnailPhoto, thumbnailLogo and, further down, jpegPhoto and photo hold raw image
		/// bytes, not text, and come back as byte arrays.
		/// </summary>
		public const string ThumbnailPhoto = "thumbnailPhoto";
		/// <summary>
		/// userWorkstations is a single comma-separated string of computer names. When it has no
		/// value the user may log on at any computer, so removing the attribute lifts the
		/// restriction.
		/// </summary>
		public const string UserWorkstations = "userWorkstations";
		public const string UserCertificate = "userCertificate";
		public const string WwwHomePage = "wWWHomePage";
		/// <summary>
		/// userAccountControl is a bit field. 0x200 marks a normal account and 0x2 a disabled one,
		/// so 512 is an enabled user and 514 the same user disabled. Adding 0x10000, password never
		/// expires, to 512 gives 66048. Change one bit by masking the stored value. The lockout bit
		/// 0x10 and the password-expired bit 0x800000 are not kept current here.
		/// </summary>
		public const string UserAccountControl = "userAccountControl";
		/// <summary>
		/// msDS-isRODC is a boolean read on a controller's objects that says whether the controller
		/// is read-only. A read-only controller does not accept writes, so writes must go to a
		/// writable one.
		/// </summary>
		public const string MsdsIsRodc = "msDS-isRODC";
        /// <summary>
        /// msDS-User-Account-Control-Computed is constructed and must be requested by name. The
        /// live lockout bit 0x10 and password-expired bit 0x800000 appear here, not in
        /// userAccountControl.
        /// </summary>
        public const string MsDsUserAccountControlComputed = "msDS-User-Account-Control-Computed";
        public const string MsdsSettings = "msDS-Settings";
        public const string MsdsSourceAnchor = "msDS-SourceAnchor";
        public const string MsDsAdditionalSamAccountName = "msDS-AdditionalSamAccountName";
        public const string MsDsIsEnabled = "msDS-IsEnabled";
        public const string MsDsDeviceId = "msDS-DeviceID";
        public const string MsDsApproximateLastLogonTimeStamp = "msDS-ApproximateLastLogonTimeStamp";
        public const string MsDsIsCompliant = "msDS-IsCompliant";
        public const string MsDsIsManaged = "msDS-IsManaged";
        public const string MsDsDeviceOsType = "msDS-DeviceOSType";
        public const string MsDsDeviceOsVersion = "msDS-DeviceOSVersion";
        public const string MsDsDeviceTrustType = "msDS-DeviceTrustType";
        public const string MsDsRegisteredOwner = "msDS-RegisteredOwner";
        public const string MsDsRegisteredUsers = "msDS-RegisteredUsers";
        public const string MsDsPhoneticDisplayName = "msDS-PhoneticDisplayName";
        public const string MsDsPhoneticFirstName = "msDS-PhoneticFirstName";
        public const string MsDsPhoneticLastName = "msDS-PhoneticLastName";
        public const string MsDsPreferredDataLocation = "msDS-preferredDataLocation";
        public const string MsDsPSOApplied = "msDS-PSOApplied";
        public const string MsDsHostServiceAccountBL = "msDS-HostServiceAccountBL";
        public const string MsDsAadObjectId = "msDS-aadObjectId";

        // for domainDNS, contact, container objectClass
        public const string Audio = "audio";
		public const string JpegPhoto = "jpegPhoto";
		public const string Photo = "photo";
		/// <summary>
		/// The value crossRef is also the name of a class. nCName and nETBIOSName are read from
		/// objects of that class in the Partitions container: nCName is the domain's DN and
		/// nETBIOSName its short name. Searching there for nCName equal to a domain DN gives that
		/// domain's NetBIOS name.
		/// </summary>
		public const string CrossRef = "crossRef";
		public const string NCName = "nCName";
		public const string NetbiosName = "nETBIOSName";
		public const string PostOfficeBox = "postOfficeBox";
		public const string UserParameters = "userParameters";
		/// <summary>
		/// msNPAllowDialin has three states: TRUE allows dial-in, FALSE denies it, and no value
		/// leaves the decision to network policy. Clearing the attribute is therefore not the same
		/// as writing FALSE.
		/// </summary>
		public const string MsnpAllowDialin = "msNPAllowDialin";
		public const string MsnpCallingStationId = "msNPCallingStationID";
		public const string MsnpSavedCallingStationId = "msNPSavedCallingStationID";
		/// <summary>
		/// Older RADIUS names have no hyphen, for example msRADIUSFramedRoute, while the IPv6 names
		/// use msRADIUS- with a hyphen. Each live value has a saved counterpart named msRASSaved...
		/// or msRADIUS-Saved..., so a lookup must use the exact spelling of the pair in question.
		/// </summary>
		public const string MSRadiusCallbackNumber = "msRADIUSCallbackNumber";
		public const string MSRadiusFramedIPAddress = "msRADIUSFramedIPAddress";
        public const string MSRadiusFramedIpV6Prefix = "msRADIUS-FramedIpv6Prefix";
        public const string MSRadiusFramedInterfaceId = "msRADIUS-FramedInterfaceId";
        public const string MSRadiusFramedRoute = "msRADIUSFramedRoute";
        public const string MSRadiusFramedIpv6Route = "msRADIUS-FramedIpv6Route";
		public const string MSRadiusServiceType = "msRADIUSServiceType";
		public const string MSRasSavedCallbackNumber = "msRASSavedCallbackNumber";
		public const string MSRasSavedFramedIPAddress = "msRASSavedFramedIPAddress";
        public const string MSRadiusSavedFramedIpV6Prefix = "msRADIUS-SavedFramedIpv6Prefix";
        public const string MSRadiusSavedFramedInterfaceId = "msRADIUS-SavedFramedInterfaceId";
        public const string MSRasSavedFramedRoute = "msRASSavedFramedRoute";
        public const string MSRadiusSavedFramedIpv6Route = "msRADIUS-SavedFramedIpv6Route";

		// for computer objectClass
		public const string OperatingSystem = "operatingSystem";
		/// <summary>
		/// operatingSystem, operatingSystemServicePack, operatingSystemVersion and
		/// operatingSystemHotfix are free text written by the computer itself. Their format varies
		/// between systems, so parse them leniently.
		/// </summary>
		public const string OperatingSystemServicePack = "operatingSystemServicePack";
		public const string OperatingSystemVersion = "operatingSystemVersion";
		public const string OperatingSystemHotfix = "operatingSystemHotfix";

		// attributes for group, user, computer, trustedDomain objectClass
		public const string CodePage = "codePage";

		// for subnet, site, server, ntDsConnection, ntDsDsa, fTDfs, domainDNS objectClass
		public const string Options = "options";

		// for nTDSDSA objectClass
		public const string ProxiedObjectName = "proxiedObjectName";

		// for subschema
		public const string ReplPropertyMetaData = "replPropertyMetaData";
		/// <summary>
		/// replUpToDateVector and replPropertyMetaData are binary structures. The
		/// msDS-NCReplCursors and msDS-ReplAttributeMetaData names further down give the same data
		/// as constructed XML text, which avoids parsing the binary layout.
		/// </summary>
		public const string ReplUpToDateVector = "replUpToDateVector";
		public const string ControlAccessRights = "controlAccessRights";
		public const string DesktopProfile = "desktopProfile";
		public const string ExtensionName = "extensionName";
		public const string LogonCount = "logonCount";
		/// <summary>
		/// dBCSPwd, ntPwdHistory, lmPwdHistory and supplementalCredentials, like unicodePwd, are
		/// never returned by LDAP reads. They can be named in a request but yield no values.
		/// </summary>
		public const string DbcsPwd = "dBCSPwd";
		public const string NTPwdHistory = "ntPwdHistory";
		public const string LMPwdHistory = "lmPwdHistory";
		public const string Rid = "rid";
		public const string SupplementalCredentials = "supplementalCredentials";

		// for user, group, computer objectClass
		public const string IsCriticalSystemObject = "isCriticalSystemObject";

		// for domainDNS objectClass
		public const string DomainReplica = "domainReplica";
		/// <summary>
		/// creationTime is one of the 64-bit interval values listed in TimestampAttributes. nextRid
		/// and modifiedCount in this block are plain counters.
		/// </summary>
		public const string CreationTime = "creationTime";
		public const string ModifiedCount = "modifiedCount";
		public const string ModifiedCountAtLastProm = "modifiedCountAtLastProm";
		public const string NextRid = "nextRid";
		public const string ServerState = "serverState";
		public const string UasCompat = "uASCompat";

		// for domainPolicy objectClass
		public const string Revision = "revision";

		// for deletedObject
		public const string LastKnownParent = "lastKnownParent";
		/// <summary>
		/// Together with lastKnownParent this gives the DN before deletion. With msDS-LastKnownRDN
		/// Alpha and lastKnownParent OU=Sales,DC=corp,DC=local, the rebuilt DN for a cn-named class
		/// is CN=Alpha,OU=Sales,DC=corp,DC=local. adm-DNBeforeDeletion, further down, is a separate
		/// adm- name.
		/// </summary>
		public const string MsdsLastKnownRDN = "msDS-LastKnownRDN";

		/// <summary>
		/// gPLink on a site, domain or OU is one string of bracketed entries. Each entry holds the
		/// path of a linked policy container, a semicolon and a flags number: 0 enabled, 1 link
		/// disabled, 2 enforced, 3 both. Changing one link means rewriting the whole string with
		/// the other entries kept. gPOptions set to 1 blocks policies linked higher up.
		/// </summary>
		public const string GPLink = "gPLink";
		public const string GPOptions = "gPOptions";

		public const string UncName = "uNCName";

		// for policy exemption objects (e.g. msResourcePropertyList objectClass, etc.)
		public const string LocalPolicyFlags = "localPolicyFlags";

		// for publicly-shared objects
		public const string SerialNumber = "serialNumber";

		// printQueue objectClass
		public const string NetworkAddress = "networkAddress";

		// msExchAssistant
		public const string HomeMDB = "homeMDB";

		// msExchAssistant
		public const string HomeMDBBL = "homeMDBBL";
				
		public const string MailNickname = "mailNickname";
		public const string MsExchMixedMode = "msExchMixedMode";
		public const string MsExchAdminGroupsEnabled = "msExchAdminGroupsEnabled";
		public const string MsExchDefaultAdminGroup = "msExchDefaultAdminGroup";
		public const string MsExchHomeServerName = "msExchHomeServerName";
		public const string MsExchDelegateListLink = "msExchDelegateListLink";
		/// <summary>
		/// authOrig and unauthOrig list individual senders who may or may not send to a recipient.
		/// dLMemSubmitPerms and dLMemRejectPerms do the same for groups whose members may or may
		/// not send. When none of the four has a value, sending is not restricted.
		/// </summary>
		public const string AuthOrig = "authOrig";
		public const string DLMemSubmitPerms = "dLMemSubmitPerms";
		public const string ShowInAddressBook = "showInAddressBook";
		public const string MsExchUMAudioCodec = "msExchUMAudioCodec";
		public const string MsExchUMAudioCodec2 = "msExchUMAudioCodec2";
		public const string DeliverAndRedirect = "deliverAndRedirect";
		/// <summary>
		/// proxyAddresses is multi-valued, and each value has a type prefix. An uppercase prefix
		/// such as SMTP: marks the primary address of that type, and lowercase smtp: marks
		/// secondary ones. Each type allows one primary, so promoting an address means lowering the
		/// case of the old primary's prefix in the same write.
		/// </summary>
		public const string ProxyAddresses = "proxyAddresses";        
		public const string MsExchUserAccountControl = "msExchUserAccountControl";
		public const string AltRecipient = "altRecipient";
		public const string PublicDelegates = "publicDelegates";
		public const string MsExchHideFromAddressLists = "msExchHideFromAddressLists";
		public const string InternetEncoding = "internetEncoding";
		/// <summary>
		/// legacyExchangeDN is an X.500-style address string that mail clients match exactly. After
		/// changing it, replies to older messages fail unless the old value is kept in
		/// proxyAddresses as an X500: entry.
		/// </summary>
		public const string LegacyExchangeDN = "legacyExchangeDN";
		public const string DelivContLength = "delivContLength";
		public const string SubmissionContLength = "submissionContLength";
		public const string MAPIRecipient = "mAPIRecipient";
		public const string MsExchPoliciesExcluded = "msExchPoliciesExcluded";
		public const string MsExchPoliciesIncluded = "msExchPoliciesIncluded";
		public const string MsExchSharingPolicyLink = "msExchSharingPolicyLink";
		public const string MsExchSenderHintTranslations = "msExchSenderHintTranslations";
		public const string ProtocolSettings = "protocolSettings";
		/// <summary>
		/// targetAddress holds one address with a type prefix. Mail for the recipient is routed to
		/// that address instead of to a local mailbox.
		/// </summary>
		public const string TargetAddress = "targetAddress";
		public const string ReportToOriginator = "reportToOriginator";
		/// <summary>
		/// msExchRecipientDisplayType, msExchRemoteRecipientType and msExchRecipientTypeDetails are
		/// numeric codes read together to tell what kind of recipient an object is. Their values
		/// are not defined in this class.
		/// </summary>
		public const string MsExchRecipientDisplayType = "msExchRecipientDisplayType";
		public const string MsExchRecipLimit = "msExchRecipLimit";
		public const string MsExchRemoteRecipientType = "msExchRemoteRecipientType";
		public const string MsExchRecipientTypeDetails = "msExchRecipientTypeDetails";
		public const string IsAssignableToRole = "isAssignableToRole";
		public const string UnauthOrig = "unauthOrig";
		public const string DLMemRejectPerms = "dLMemRejectPerms";
		public const string MsExchRequireAuthToSendTo = "msExchRequireAuthToSendTo";
		public const string MsExchMDBRulesQuota = "msExchMDBRulesQuota";
		public const string TextEncodedORAddress = "textEncodedORAddress";
		/// <summary>
		/// extensionAttribute1 to 15 are plain single-valued strings. They are separate from the
		/// adm-CustomAttribute... names and are not in AdaxesCustomAttributes.
		/// </summary>
		public const string ExtensionAttribute1 = "extensionAttribute1";
		public const string ExtensionAttribute2 = "extensionAttribute2";
		public const string ExtensionAttribute3 = "extensionAttribute3";
		public const string ExtensionAttribute4 = "extensionAttribute4";
		public const string ExtensionAttribute5 = "extensionAttribute5";
		public const string ExtensionAttribute6 = "extensionAttribute6";
		public const string ExtensionAttribute7 = "extensionAttribute7";
		public const string ExtensionAttribute8 = "extensionAttribute8";
		public const string ExtensionAttribute9 = "extensionAttribute9";
		public const string ExtensionAttribute10 = "extensionAttribute10";
		public const string ExtensionAttribute11 = "extensionAttribute11";
		public const string ExtensionAttribute12 = "extensionAttribute12";
		public const string ExtensionAttribute13 = "extensionAttribute13";
		public const string ExtensionAttribute14 = "extensionAttribute14";
		public const string ExtensionAttribute15 = "extensionAttribute15";
		public const string MsExchVersion = "msExchVersion";
		public const string MsExchALObjectVersion = "msExchALObjectVersion";
		public const string DeletedItemFlags = "deletedItemFlags";
		public const string MsExchBypassModerationLink = "msExchBypassModerationLink";
		public const string MsExchELCExpirySuspensionEnd = "msExchELCExpirySuspensionEnd";
		public const string MsExchELCExpirySuspensionStart = "msExchELCExpirySuspensionStart";
		public const string MsExchELCMailboxFlags = "msExchELCMailboxFlags";
		public const string MsExchELCFolderLink = "msExchELCFolderLink";
		public const string MsExchEnableModeration = "msExchEnableModeration";
		public const string MsExchExternalOOFOptions = "msExchExternalOOFOptions";
		public const string MsExchMailboxGuid = "msExchMailboxGuid";
		public const string MsExchMailboxSecurityDescriptor = "msExchMailboxSecurityDescriptor";
		public const string MsExchModeratedByLink = "msExchModeratedByLink";
		public const string MsExchModerationFlags = "msExchModerationFlags";
		public const string HomeMTA = "homeMTA";
		/// <summary>
		/// mDBStorageQuota, mDBOverQuotaLimit and mDBOverHardQuotaLimit are sizes in kilobytes.
		/// They apply only while mDBUseDefaults is FALSE; while it is TRUE the mailbox database's
		/// limits are used and these three values are ignored.
		/// </summary>
		public const string MDBStorageQuota = "mDBStorageQuota";
		public const string MsExchUserCulture = "msExchUserCulture";
		public const string MsExchMailboxTemplateLink = "msExchMailboxTemplateLink";
		public const string MsExchMasterAccountSid = "msExchMasterAccountSid";		
		public const string MsExchUseOAB = "msExchUseOAB";
		public const string MDBOverQuotaLimit = "mDBOverQuotaLimit";
		public const string MDBOverHardQuotaLimit = "mDBOverHardQuotaLimit";
		public const string MsExchResourceCapacity = "msExchResourceCapacity";
		public const string MsExchResourceMetaData = "msExchResourceMetaData";
		public const string MsExchResourceSearchProperties = "msExchResourceSearchProperties";
		public const string MsExchResourceDisplay = "msExchResourceDisplay";
		public const string GarbageCollPeriod = "garbageCollPeriod";
		public const string MsExchSafeSendersHash = "msExchSafeSendersHash";
		public const string MsExchSafeRecipientsHash = "msExchSafeRecipientsHash";
		public const string SecurityProtocol = "securityProtocol";
		public const string MDBUseDefaults = "mDBUseDefaults";
		public const string MsExchUMEnabledFlags = "msExchUMEnabledFlags";
		public const string MsExchUMEnabledFlags2 = "msExchUMEnabledFlags2";
		public const string MsExchUMListInDirectorySearch = "msExchUMListInDirectorySearch";
		public const string MsExchUMOperatorNumber = "msExchUMOperatorNumber";
		public const string MsExchUMPinChecksum = "msExchUMPinChecksum";
		public const string MsExchUMRecipientDialPlanLink = "msExchUMRecipientDialPlanLink";
		public const string MsExchUMSpokenName = "msExchUMSpokenName";
		public const string MsExchUMTemplateLink = "msExchUMTemplateLink";		
		public const string MsExchSharingPolicyDomains = "msExchSharingPolicyDomains";
		public const string MsExchSharingPolicyIsEnabled = "msExchSharingPolicyIsEnabled";		
		public const string AutoReplyMessage = "autoReplyMessage";		
		public const string DLMemDefault = "dLMemDefault";
		public const string FolderPathname = "folderPathname";
		public const string MsExchADCGlobalNames = "msExchADCGlobalNames";
		public const string MsExchControllingZone = "msExchControllingZone";
		public const string MsExchExpansionServerName = "msExchExpansionServerName";
		public const string MsExchGroupDepartRestriction = "msExchGroupDepartRestriction";
		public const string MsExchGroupJoinRestriction = "msExchGroupJoinRestriction";
		public const string MsExchFBURL = "msExchFBURL";
		public const string MsExchResourceGUID = "msExchResourceGUID";		
		public const string MsExchOmaAdminWirelessEnable = "msExchOmaAdminWirelessEnable";
		public const string MsExchMobileMailboxPolicyLink = "msExchMobileMailboxPolicyLink";
		public const string MsExchMobileFlags = "msExchMobileFlags";
		public const string MsExchOwningServer = "msExchOwningServer";
		public const string MsExchOWAPolicy = "msExchOWAPolicy";
		public const string MsExchResponsibleMTAServer = "msExchResponsibleMTAServer";
		public const string MsExchServerSite = "msExchServerSite";
		public const string MsExchServerRole = "msExchServerRole";
		public const string MsExchCurrentServerRoles = "msExchCurrentServerRoles";
		public const string PurportedSearch = "purportedSearch";
		public const string GatewayProxy = "gatewayProxy";
		public const string MsExchPolicyOrder = "msExchPolicyOrder";
		public const string MsExchSearchBase = "msExchSearchBase";
		public const string MsExchMailboxMoveTargetMDBLink = "msExchMailboxMoveTargetMDBLink";
		public const string MsExchMailboxMoveSourceMDBLink = "msExchMailboxMoveSourceMDBLink";
		public const string MsExchMailboxMoveFlags = "msExchMailboxMoveFlags";
		public const string MsExchMailboxMoveStatus = "msExchMailboxMoveStatus";
		public const string MsExchMailboxMoveRemoteHostName = "msExchMailboxMoveRemoteHostName";
		public const string MsExchMailboxMoveBatchName = "msExchMailboxMoveBatchName";
		public const string ReportToOwner = "reportToOwner";
		public const string OOFReplyToOriginator = "oOFReplyToOriginator";
		public const string MsExchArchiveGUID = "msExchArchiveGUID";
		public const string MsExchArchiveName = "msExchArchiveName";
		public const string MsExchArchiveDatabaseLink = "msExchArchiveDatabaseLink";
		public const string MsExchArchiveQuota = "msExchArchiveQuota";
		public const string MsExchArchiveWarnQuota = "msExchArchiveWarnQuota";
		public const string MsExchBlockedSendersHash = "msExchBlockedSendersHash";
		/// <summary>
		/// The value msexchbypassaudit is all lowercase, unlike the other msExch names; directory
		/// matching is unaffected.
		/// </summary>
		public const string MsExchBypassAudit = "msexchbypassaudit";
		public const string MsExchIntendedMailboxPlanLink = "msExchIntendedMailboxPlanLink";
		public const string MsExchRBACPolicyLink = "msExchRBACPolicyLink";
		public const string MsExchDumpsterQuota = "msExchDumpsterQuota";
		public const string MsExchDumpsterWarningQuota = "msExchDumpsterWarningQuota";
		public const string MsExchWindowsLiveID = "msExchWindowsLiveID";
		public const string MsExchUMDtmfMap = "msExchUMDtmfMap";
		public const string MsExchTextMessagingState = "msExchTextMessagingState";
		public const string MsExchSharingDefaultPolicyLink = "msExchSharingDefaultPolicyLink";
		public const string MsExchUMNumberingPlanDigits = "msExchUMNumberingPlanDigits";
		public const string MsExchUMPhoneContext = "msExchUMPhoneContext";
		public const string MsExchUMDialPlanURIType = "msExchUMDialPlanURIType";
		public const string MsExchUMDialPlanVoipSecurity = "msExchUMDialPlanVoipSecurity";
		public const string MsExchUMMailboxPolicyDialPlanLink = "msExchUMMailboxPolicyDialPlanLink";
		public const string MsExchUMPinPolicyMinPasswordLength = "msExchUMPinPolicyMinPasswordLength";
		public const string MsExchAddressBookPolicyLink = "msExchAddressBookPolicyLink";
		public const string MsExchInternalHostName = "msExchInternalHostName";
		public const string MsExchExternalHostName = "msExchExternalHostName";
		public const string MsExchRoleGroupType = "msExchRoleGroupType";


		public const string PrinterName = "printerName";
		public const string ShortServerName = "shortServerName";
		/// <summary>
		/// msDS-ResultantPSO is constructed on a user and gives the DN of the single password
		/// settings object that wins for that user; it has no value when the domain policy applies.
		/// Among several, the lowest msDS-PasswordSettingsPrecedence wins, so precedence 10 beats
		/// 20. The msDS- age, lockout and length settings on that object use the same encodings as
		/// the domain head's maxPwdAge and lockoutDuration.
		/// </summary>
		public const string MsdsResultantPSO = "msDS-ResultantPSO";
		public const string MsdsMaximumPasswordAge = "msDS-MaximumPasswordAge";
		public const string MsdsMinimumPasswordAge = "msDS-MinimumPasswordAge";
		public const string MsdsMinimumPasswordLength = "msDS-MinimumPasswordLength";
		public const string MsdsPasswordComplexityEnabled = "msDS-PasswordComplexityEnabled";
		public const string MsdsLockoutObservationWindow = "msDS-LockoutObservationWindow";
		public const string MsdsLockoutDuration = "msDS-LockoutDuration";
		public const string MsdsLockoutThreshold = "msDS-LockoutThreshold";
		public const string MsdsPasswordReversibleEncryptionEnabled = "msDS-PasswordReversibleEncryptionEnabled";
		public const string MsdsPasswordSettingsPrecedence = "msDS-PasswordSettingsPrecedence";
		public const string MsdsPasswordHistoryLength = "msDS-PasswordHistoryLength";
		public const string ReplInterval = "replInterval";
		/// <summary>
		/// msRTCSIP-UserEnabled is a boolean, and msRTCSIP-PrimaryUserAddress holds a sip: prefixed
		/// address. The msRTCSIP- names exist only where the schema has been extended for them.
		/// </summary>
		public const string MsRtcSipUserEnabled = "msRTCSIP-UserEnabled";
		public const string MsRtcSipPoolDisplayName = "msRTCSIP-PoolDisplayName";
		public const string MsRtcSipPrimaryHomeServer = "msRTCSIP-PrimaryHomeServer";
		/// <summary>
		/// tombstoneLifetime is stored in days on the Directory Service object in the configuration
		/// partition. Deleted objects older than that are removed by garbage collection and can no
		/// longer be restored.
		/// </summary>
		public const string TombstoneLifetime = "tombstoneLifetime";
		/// <summary>
		/// msDS-LastFailedInteractiveLogonTime and msDS-LastSuccessfulInteractiveLogonTime are
		/// listed in TimestampAttributes. The server only fills them when a domain setting for
		/// logon information is turned on.
		/// </summary>
		public const string MsdsLastFailedInteractiveLogonTime = "msDS-LastFailedInteractiveLogonTime";
		public const string MsdsLastSuccessfulInteractiveLogonTime = "msDS-LastSuccessfulInteractiveLogonTime";
		public const string MsdsByteArray = "msDS-ByteArray";
		public const string MsRtcSipPrimaryUserAddress = "msRTCSIP-PrimaryUserAddress";
		public const string MsdsReplValueMetaDataExt = "msDS-ReplValueMetaDataExt";
		/// <summary>
		/// msds-memberOfTransitive and msds-memberTransitive are constructed lists of every group
		/// reached through nesting, returned in one read. Their prefix is lowercase msds-. Unlike
		/// tokenGroups, they are not in RangeNotSupportAttributes.
		/// </summary>
		public const string MsdsMemberOfTransitive = "msds-memberOfTransitive";
		public const string MsdsMemberTransitive = "msds-memberTransitive";
		public const string MsdsParentdistname = "msDS-parentdistname";
		/// <summary>
		/// allowedAttributes through structuralObjectClass are constructed and must be named
		/// explicitly, because asking for * does not return them. allowedAttributesEffective,
		/// allowedChildClassesEffective and sDRightsEffective also depend on the caller's own
		/// permissions, so two callers reading one object can get different results.
		/// </summary>
		public const string AllowedAttributes = "allowedAttributes";
		public const string AllowedAttributesEffective = "allowedAttributesEffective";
		public const string AllowedChildClasses = "allowedChildClasses";
		public const string AllowedChildClassesEffective = "allowedChildClassesEffective";
		/// <summary>
		/// canonicalName turns a DN into a slash path starting at the DNS domain:
		/// CN=A,OU=B,DC=corp,DC=local reads as corp.local/B/A.
		/// </summary>
		public const string CanonicalName = "canonicalName";
		/// <summary>
		/// entryTTL on a dynamic object gives the number of seconds left before the server removes
		/// it.
		/// </summary>
		public const string EntryTtl = "entryTTL";
		public const string FromEntry = "fromEntry";
		public const string MsDsAuxiliaryClasses = "msDS-Auxiliary-Classes";
		/// <summary>
		/// msDS-Approx-Immed-Subordinates gives an estimated count of direct children. It is fast
		/// to read but approximate, so it is not an exact total.
		/// </summary>
		public const string MsDsApproxImmedSubordinates = "msDS-Approx-Immed-Subordinates";
		public const string MsDsIsGC = "msDS-isGC";
		public const string MsDsKeyVersionNumber = "msDS-KeyVersionNumber";
		public const string MsDsLocalEffectiveDeletionTime = "msDS-LocalEffectiveDeletionTime";
		public const string MsDsLocalEffectiveRecycleTime = "msDS-LocalEffectiveRecycleTime";
		public const string MsDsSiteName = "msDS-SiteName";
		public const string MsDsTopQuotaUsage = "msDS-TopQuotaUsage";
		public const string MsDsPrincipalName = "msDS-PrincipalName";
		public const string MsDsQuotaEffective = "msDS-QuotaEffective";
		public const string MsDsQuotaUsed = "msDS-QuotaUsed";
		/// <summary>
		/// msDS-NCReplCursors, msDS-NCReplInboundNeighbors, msDS-NCReplOutboundNeighbors and the
		/// msDS-Repl...MetaData names are constructed XML forms of the binary replication
		/// structures. They let replication state be read as text.
		/// </summary>
		public const string MsDsNcReplCursors = "msDS-NCReplCursors";
		public const string MsDsNcReplInboundNeighbors = "msDS-NCReplInboundNeighbors";
		public const string MsDsNcReplOutboundNeighbors = "msDS-NCReplOutboundNeighbors";
		public const string MsDsReplAttributeMetaData = "msDS-ReplAttributeMetaData";
		public const string MsDsReplValueMetaData = "msDS-ReplValueMetaData";
		public const string MsDsIsUserCachableAtRodc = "msDS-IsUserCachableAtRodc";
		public const string MsDsRevealedList = "msDS-RevealedList";
		public const string MsDsRevealedListBl = "msDS-RevealedListBL";
		public const string SdRightsEffective = "sDRightsEffective";
		public const string StructuralObjectClass = "structuralObjectClass";
		/// <summary>
		/// msDS-ManagedPassword is a constructed binary blob holding the current and previous
		/// passwords of a group managed service account. Only principals granted by
		/// msDS-GroupMSAMembership can read it. msDS-ManagedPasswordInterval is the change period
		/// in days and can only be set when the account is created.
		/// </summary>
		public const string MsDsManagedPassword = "msDS-ManagedPassword";
		public const string MsDsManagedPasswordInterval = "msDS-ManagedPasswordInterval";
		public const string AdmPrincipalsAllowedToDelegateToAccount = "adm-PrincipalsAllowedToDelegateToAccount";
		public const string AdmPrincipalsAllowedToRetrieveManagedPassword = "adm-PrincipalsAllowedToRetrieveManagedPassword"; 
		/// <summary>
		/// msLAPS-PasswordExpirationTime and the older ms-Mcs-AdmPwdExpirationTime further down are
		/// both in TimestampAttributes and hold 64-bit interval times. Writing 0 to either makes
		/// the managing client rotate the password at its next check.
		/// </summary>
		public const string MsLapsPasswordExpirationTime = "msLAPS-PasswordExpirationTime";
		/// <summary>
		/// msDS-AllowedToActOnBehalfOfOtherIdentity and msDS-GroupMSAMembership hold binary
		/// security descriptors; the principals they grant appear as access entries inside. Adding
		/// one principal means reading the descriptor, adding an entry and writing the whole value
		/// back.
		/// </summary>
		public const string MsDsAllowedToActOnBehalfOfOtherIdentity = "msDS-AllowedToActOnBehalfOfOtherIdentity";
		public const string MsDsGroupMSAMembership = "msDS-GroupMSAMembership";
		/// <summary>
		/// The adm-Azure... names and the unprefixed names mixed in among them, from ageGroup
		/// through userType, are in none of the collections at the end of the class.
		/// </summary>
		public const string AdmAzureId = "adm-AzureId";
		public const string AdmAzureIsDeleted = "adm-AzureIsDeleted";
		public const string AdmAzureIsDeletedPermanently = "adm-AzureIsDeletedPermanently";
		public const string AdmAzureWhenCreated = "adm-AzureWhenCreated";
		public const string AdmAzureWhenChanged = "adm-AzureWhenChanged";
		public const string AdmAzureUserPrincipalName = "adm-AzureUserPrincipalName";
		public const string AdmAzureWaitingForSyncAfterRestore = "adm-AzureWaitingForSyncAfterRestore";
		public const string AdmAzureRestoreTo = "adm-AzureRestoreTo";
		public const string AgeGroup = "ageGroup";
		public const string Birthday = "birthday";
		public const string ConsentProvidedForMinor = "consentProvidedForMinor";
		public const string Interests = "interests";
		public const string CreationType = "creationType";
		public const string EmployeeHireDate = "employeeHireDate";
		public const string EmployeeLeaveDateTime = "employeeLeaveDateTime";
		public const string CostCenter = "costCenter";
		public const string PastProjects = "pastProjects";
		public const string Responsibilities = "responsibilities";
		public const string Schools = "schools";
		public const string Skills = "skills";
		public const string AdmAzurePwdLastSet = "adm-AzurePwdLastSet";
		public const string AdmAzureLastLogonTimestamp = "adm-AzureLastLogonTimestamp";
		public const string AssignedLicenses = "assignedLicenses";
		public const string AllowExternalSenders = "allowExternalSenders";
		public const string AutoSubscribeNewMembers = "autoSubscribeNewMembers";
		public const string Classification = "classification";
		public const string ExpirationDateTime = "expirationDateTime";
		public const string HideFromOutlookClients = "hideFromOutlookClients";
		public const string RenewedDateTime = "renewedDateTime";
		public const string Theme = "theme";
		public const string Visibility = "visibility";
		public const string AdmAzureGroupType = "adm-AzureGroupType";
		public const string AdmAzureSecurityEnabled = "adm-AzureSecurityEnabled";
		public const string AdmAzureDynamicMembership = "adm-AzureDynamicMembership";
		public const string AdmAzurePhotoHash = "adm-AzurePhotoHash";
		public const string AdmAzureLastSyncTime = "adm-AzureLastSyncTime";
		public const string AdmAzureLastSyncUpdateTime = "adm-AzureLastSyncUpdateTime";
		public const string AdmAzureLastSyncError = "adm-AzureLastSyncError";
		public const string AdmAzureDeltaRequestUrls = "adm-AzureDeltaRequestUrls";
		public const string AdmAzureConflictLastCheckedUsnCreated = "adm-AzureConflictLastCheckedUsnCreated";
		public const string AdmAzureSyncSchemaVersion = "adm-AzureSyncSchemaVersion";
		public const string AdmAzureLastSyncOwnerVersion = "adm-AzureLastSyncOwnerVersion";
		public const string AdmAzureProperties = "adm-AzureProperties";
		public const string SignInSessionsValidFromDateTime = "signInSessionsValidFromDateTime";
		public const string OnPremisesDomainName = "onPremisesDomainName";
		public const string OnPremisesSecurityIdentifier = "onPremisesSecurityIdentifier";
		public const string OnPremisesImmutableId = "onPremisesImmutableId";
		public const string OnPremisesObjectGuid = "onPremisesObjectGuid";
		public const string OnPremisesSyncEnabled = "onPremisesSyncEnabled";
		public const string OnPremisesLastSyncDateTime = "onPremisesLastSyncDateTime";
		public const string AdmAzurePreCreatedFromGuid = "adm-AzurePreCreatedFromGuid";
		public const string UserType = "userType";		
		public const string AdmAzureMembershipRule = "adm-AzureMembershipRule";
		/// <summary>
		/// From adm-SerializedData onward, most values carry the adm- prefix, and every adm- entry
		/// in the collections at the end comes from this part of the class. A new adm- name that
		/// should count as calculated, timestamp-like or DN-valued must also be added to the
		/// matching collection; declaring the constant alone changes no lookup.
		/// </summary>
		public const string AdmSerializedData = "adm-SerializedData";
		public const string AdmCommandGuid = "adm-CommandGuid";
		public const string AdmCommandState = "adm-CommandState";
		public const string AdmStartingProcessorGuid = "adm-StartingProcessorGuid";
		public const string AdmExpectedCommandGuid = "adm-ExpectedCommandGuid";
		public const string AdmExecutionStage = "adm-ExecutionStage";
		public const string AdmParentCommandGuid = "adm-ParentCommandGuid";
		public const string AdmDelayedCommandGuid = "adm-DelayedCommandGuid";
		public const string AdmDelayedCommandStartTime = "adm-DelayedCommandStartTime";
		public const string AdmLastProcessorsOrder = "adm-LastProcessorsOrder";
		public const string AdmObjectType = "adm-ObjectType";
		public const string AdmOperationType = "adm-OperationType";
		public const string AdmConditionLogicalOperation = "adm-ConditionLogicalOperation";
		public const string AdmComparisonOperator = "adm-ComparisonOperator";
		public const string AdmIsOperator = "adm-IsOperator";
		public const string AdmAccountStatus = "adm-AccountStatus";
		public const string AdmOperationResult = "adm-OperationResult";
		public const string AdmAttributeName = "adm-AttributeName";
		public const string AdmAttributeValue = "adm-AttributeValue";
		public const string AdmValueIsRegExp = "adm-ValueIsRegExp";
		public const string AdmGroupGuid = "adm-GroupGuid";
		public const string AdmChangeGroupMembershipActionType = "adm-ChangeGroupMembershipActionType";
		public const string AdmNewName = "adm-NewName";
		public const string AdmMove = "adm-Move";
		public const string AdmManageHomeDirectoryActionType = "adm-ManageHomeDirectoryActionType";
		public const string AdmInheritParentPermissions = "adm-InheritParentPermissions";
		public const string AdmManageHomeShareActionType = "adm-ManageHomeShareActionType";
		public const string AdmShareName = "adm-ShareName";
		public const string AdmComment = "adm-Comment";
		public const string AdmUserLimit = "adm-UserLimit";
		public const string AdmArchiveFilePath = "adm-ArchiveFilePath";
		public const string AdmArchiveCompressionLevel = "adm-ArchiveCompressionLevel";
		public const string AdmAttrNames = "adm-AttributeNames";
		public const string AdmSearchFilter = "adm-SearchFilter";
		public const string AdmCollectionItemOrder = "adm-CollectionItemOrder";
		public const string AdmEnabled = "adm-Enabled";
		public const string AdmLogHoldTime = "adm-LogHoldTime";
		public const string AdmExcludedActionTypes = "adm-ExcludedActionTypes";
		public const string AdmExcludedTargetObjectTypes = "adm-ExcludedTargetObjectTypes";
		public const string AdmServiceLogDBType = "adm-ServiceLogDBType";
		public const string AdmServiceLogDBInfo = "adm-ServiceLogDBInfo";
		public const string AdmServiceLogDBAdditionalInfo = "adm-ServiceLogDBAdditionalInfo";
		public const string AdmServiceLogErrorReportingEnabled = "adm-ServiceLogErrorReportingEnabled";
		public const string AdmServiceLogErrorReportingEmails = "adm-ServiceLogErrorReportingEmails";
		public const string AdmServiceLogSyslogEnabled = "adm-ServiceLogSyslogEnabled";
		public const string AdmServiceLogSyslogServer = "adm-ServiceLogSyslogServer";
		public const string AdmServiceLogSyslogMessageSizeLimit = "adm-ServiceLogSyslogMessageSizeLimit";
		public const string AdmServiceLogSyslogMessageEncoding = "adm-ServiceLogSyslogMessageEncoding";
		public const string AdmServiceLogSyslogMessageFacility = "adm-ServiceLogSyslogMessageFacility";
		public const string AdmServiceLogSyslogMessageSeverity = "adm-ServiceLogSyslogMessageSeverity";
		public const string AdmServiceLogSyslogMessageTag = "adm-ServiceLogSyslogMessageTag";		
		public const string AdmActionLog = "adm-ActionLog";
		public const string AdmModificationLog = "adm-ModificationLog";
		public const string AdmInspectedObjectGuid = "adm-InspectedObjectGuid";
		public const string AdmUserGuid = "adm-UserGuid";
		public const string AdmTrusteeRole = "adm-TrusteeRole";
		public const string AdmBusinessUnitGuid = "adm-BusinessUnitGuid";
		public const string AdmBusinessUnitMembersGuid = "adm-BusinessUnitMembersGuid";
		public const string AdmScopeBaseObjectGuid = "adm-ScopeBaseObjectGuid";
		public const string AdmScopeBaseObjectDomain = "adm-ScopeBaseObjectDomain";
		public const string AdmScopeInheritance = "adm-ScopeInheritance";
		public const string AdmScopeType = "adm-ScopeType";
		public const string AdmScopeExclude = "adm-ScopeExclude";
		/// <summary>
		/// The trailing obsolete remarks on this and other adm- names are plain comments. Unlike
		/// the Obsolete attribute on AdmExpiredSamlSessionKeys, they give no build warning, so
		/// nothing stops new code from referencing these names.
		/// </summary>
		public const string AdmCheckDirectMembersOnly = "adm-CheckDirectMembersOnly"; // obsolete
		public const string AdmScope = "adm-Scope";
		public const string AdmExecutionMoment = "adm-ExecutionMoment";
		public const string AdmConditionedActions = "adm-ConditionedActions";
		public const string AdmActivityScopeItems = "adm-ActivityScopeItems";
		public const string AdmConditions = "adm-Conditions";
		public const string AdmActions = "adm-Actions";
		public const string AdmValueCaseSensitive = "adm-ValueCaseSensitive";
		public const string AdmContainerGuid = "adm-ContainerGuid";
		public const string AdmPropertyList = "adm-PropertyList";
		/// <summary>
		/// adm-DirectMemberOfGuid, adm-MemberOfGuid, adm-DirectMembersGuid, adm-MembersGuid,
		/// adm-DirectSubordinatesGuid and adm-SubordinatesGuid are all in
		/// AdaxesCalculatedAttributes. None of them is in AdaxesCalculatedRequiredAfterDeletion.
		/// </summary>
		public const string AdmDirectMemberOfGuid = "adm-DirectMemberOfGuid";
		public const string AdmMemberOfGuid = "adm-MemberOfGuid";
		public const string AdmDirectMembersGuid = "adm-DirectMembersGuid";
		public const string AdmMembersGuid = "adm-MembersGuid";
		public const string AdmDirectSubordinatesGuid = "adm-DirectSubordinatesGuid";
		public const string AdmSubordinatesGuid = "adm-SubordinatesGuid";
		public const string AdmExtendingObjectGuid = "adm-ExtendingObjectGuid";
		public const string AdmExtendingObjectDomain = "adm-ExtendingObjectDomain";
		public const string AdmExtendingObjectDeletionTime = "adm-ExtendingObjectDeletionTime";
		public const string AdmExtendingObjectSyncIds = "adm-ExtendingObjectSyncIds";
		public const string AdmAttributeChangeLog = "adm-AttributeChangeLog";
		/// <summary>
		/// adm-ManagedObjectsGuid, adm-AncestorsGuid and adm-ManagedDomainStatus are in
		/// AdaxesCalculatedAttributes and in no other collection.
		/// </summary>
		public const string AdmManagedObjectsGuid = "adm-ManagedObjectsGuid";
		public const string AdmAncestorsGuid = "adm-AncestorsGuid";
		public const string AdmManagedDomainStatus = "adm-ManagedDomainStatus";
		public const string AdmSslUsage = "adm-SslUsage";
		public const string AdmSecurityDescriptor = "adm-SecurityDescriptor";
		public const string AdmExecutionOptions = "adm-ExecutionOptions";
		public const string AdmCancelingReason = "adm-CancelingReason";
		public const string AdmDeleteSubtree = "adm-DeleteSubtree";
		public const string AdmAccessMask = "adm-AccessMask";
		public const string AdmAccessType = "adm-AccessType";
		public const string AdmObjectTypeGuid = "adm-ObjectTypeGuid";
		public const string AdmInheritedObjectTypeGuid = "adm-InheritedObjectTypeGuid";
		public const string AdmTrusteeSid = "adm-TrusteeSid";
		public const string AdmTrusteeDomainSid = "adm-TrusteeDomainSid";
		public const string AdmIsWaitingForDeletion = "adm-IsWaitingForDeletion";
		public const string AdmParentRoles = "adm-ParentRoles";
		public const string AdmLastKnownParentRolesGuid = "adm-LastKnownParentRolesGuid";
		public const string AdmRolePermissions = "adm-RolePermissions";
		public const string AdmRoleInheritedPermissions = "adm-RoleInheritedPermissions";
		public const string AdmRoleAssignments = "adm-RoleAssignments";
		public const string AdmBusinessUnitMembershipRules = "adm-BusinessUnitMembershipRules";
		public const string AdmComparePropertyValue = "adm-ComparePropertyValue";
		public const string AdmComparePropertyType = "adm-ComparePropertyType";
		public const string AdmTrusteeApproversGuid = "adm-TrusteeApproversGuid";
		public const string AdmGroupApproversGuid = "adm-GroupApproversGuid";
		public const string AdmManagerOfTrusteeIsApprover = "adm-ManagerOfTrusteeIsApprover";
		public const string AdmOwnerOfRequestorOUIsApprover = "adm-OwnerOfRequestorOUIsApprover";
		public const string AdmManagerOfTargetObjectIsApprover = "adm-ManagerOfTargetObjectIsApprover";
		public const string AdmOwnerOfTargetObjectOUIsApprover = "adm-OwnerOfTargetObjectOUIsApprover";
		public const string AdmManagersOfTargetObjectGuid = "adm-ManagersOfTargetObjectGuid";
		public const string AdmOwnersOfTargetObjectOUGuid = "adm-OwnersOfTargetObjectOUGuid";
		public const string AdmDescriptionOfOperationToApprove = "adm-DescriptionOfOperationToApprove";
		public const string AdmDescriptionOfOperationToApproveXml = "adm-DescriptionOfOperationToApproveXml";
		public const string AdmDescriptionOfOperationToApproveXml2 = "adm-DescriptionOfOperationToApproveXml2";
		public const string AdmDisplayDataOfOperationToApprove = "adm-DisplayDataOfOperationToApprove";
		public const string AdmDirectoryTypeOfOperationToApprove = "adm-DirectoryTypeOfOperationToApprove";
		public const string AdmReasonOfOperationToApprove = "adm-ReasonOfOperationToApprove";
		public const string AdmTargetObjectType = "adm-TargetObjectType";
		public const string AdmTypeNamesOfOperationToApprove = "adm-TypeNamesOfOperationToApprove";
		public const string AdmApprovalRequestGuid = "adm-ApprovalRequestGuid";
		public const string AdmApprovalRequestorGuid = "adm-ApprovalRequestorGuid";
		public const string AdmWaitingCommandGuid = "adm-WaitingCommandGuid";
		public const string AdmApprovalState = "adm-ApprovalState";
		public const string AdmDenialOrCancelingReason = "adm-DenialOrCancelingReason";
		public const string AdmTargetObjectGuid = "adm-TargetObjectGuid";
		public const string AdmTargetObjectParentGuid = "adm-TargetObjectParentGuid";
		/// <summary>
		/// adm-ApprovalRequestCreationTime, and adm-ApprovalRequestProcessingTime declared much
		/// later, are the only approval names in TimestampAttributes. No other approval name is in
		/// any collection.
		/// </summary>
		public const string AdmApprovalRequestCreationTime = "adm-ApprovalRequestCreationTime";
		public const string AdmProcessedByGuid = "adm-ProcessedByGuid"; // is obsolete
		public const string AdmApproversGuidStamped = "adm-ApproversGuidStamped"; // is obsolete
		public const string AdmWhenApproversStamped = "adm-WhenApproversStamped"; // is obsolete
		public const string AdmAssignmentRole = "adm-AssignmentRole";
		public const string AdmPermissionRole = "adm-PermissionRole";
		public const string AdmActionApproversInfo = "adm-ActionApproversInfo";
		public const string AdmRequestProcessed = "adm-RequestProcessed";
		public const string AdmSearchResults = "adm-SearchResults";
		public const string AdmDeleteCondition = "adm-DeleteCondition";
		public const string AdmPropertyPatternItems = "adm-PropertyPatternItems";
		public const string AdmPropertyDefaultValue = "adm-PropertyDefaultValue";
		public const string AdmPropertyDefaultValueType = "adm-PropertyDefaultValueType";
		public const string AdmPropertyConstraints = "adm-PropertyConstraints";
		public const string AdmPassword = "adm-Password";
		public const string AdmOldPassword = "adm-OldPassword";
		public const string AdmGenerateDefaultValueDuringEditing = "adm-GenerateDefaultValueDuringEditing";
		public const string AdmGenerateDefaultValueDuringCreating = "adm-GenerateDefaultValueDuringCreating";
		public const string AdmIsPropertyRequired = "adm-IsPropertyRequired";
		public const string AdmFavoriteObjects = "adm-FavoriteObjects";
		public const string AdmAdmcFavoriteObjects = "adm-AdmcFavoriteObjects"; // obsolete
		public const string AdmFirstStartInitializationPerformed = "adm-FirstStartInitializationPerformed";
		public const string AdmRestoreConfigurationInfo = "adm-RestoreConfigurationInfo";
		public const string AdmServiceMaxVersion = "adm-ServiceMaxVersion";
		/// <summary>
		/// adm-CanNotChangePassword is the first entry of both AdaxesCalculatedAttributes and
		/// AdaxesCalculatedRequiredAfterDeletion. The calculated set is a HashSet using
		/// OrdinalIgnoreCase, so a lookup of ADM-CANNOTCHANGEPASSWORD finds it there. The
		/// after-deletion list is a plain array, whose Contains or IndexOf uses case-sensitive
		/// equality unless a comparer is passed.
		/// </summary>
		public const string AdmCanNotChangePassword = "adm-CanNotChangePassword";
		public const string AdmSetUserAsOwner = "adm-SetUserAsOwner";
		public const string AdmUserAccessPermissions = "adm-UserAccessPermissions";
		public const string AdmEveryoneAccessPermissions = "adm-EveryoneAccessPermissions";
		public const string AdmConfigurationSetAdministratorsSid = "adm-ConfigurationSetAdministratorsSid";
		public const string AdmConfigurationParameter = "adm-ConfigurationParameter";
		public const string AdmConfigurationSetImmutableId = "adm-ConfigurationSetImmutableId";
		public const string AdmServiceAdministratorSid = "adm-ServiceAdministratorSid";
		public const string AdmAttributeAliases = "adm-AttributeAliases";
		public const string AdmAttributeFriendlyNames = "adm-AttributeFriendlyNames";
		public const string AdmServiceVersion = "adm-ServiceVersion";
		public const string AdmApprovalRequestorDomain = "adm-ApprovalRequestorDomain";
		public const string AdmProcessedByObjectDomain = "adm-ProcessedByObjectDomain";
		public const string AdmApprovalRequestContainer = "adm-ApprovalRequestContainer";
		/// <summary>
		/// The four adm-Effective... names, adm-AssignedRoleAssignments, adm-MemberOfBusinessUnits
		/// and adm-UserOrGroupThatCanJoinComputerToDomain are in AdaxesCalculatedAttributes but not
		/// in the after-deletion list.
		/// </summary>
		public const string AdmEffectiveRoleAssignments = "adm-EffectiveRoleAssignments";
		public const string AdmEffectiveBusinessRules = "adm-EffectiveBusinessRules";
		public const string AdmEffectivePropertyPatterns = "adm-EffectivePropertyPatterns";
		public const string AdmEffectiveScheduledTasks = "adm-EffectiveScheduledTasks";
		public const string AdmAssignedRoleAssignments = "adm-AssignedRoleAssignments";
		public const string AdmMemberOfBusinessUnits = "adm-MemberOfBusinessUnits";
		public const string AdmUserOrGroupThatCanJoinComputerToDomain = "adm-UserOrGroupThatCanJoinComputerToDomain";
		public const string AdmUserOwnProperties = "adm-UserOwnProperties";
		public const string AdmVersion = "adm-Version";		
		public const string AdmAdsiProviderContext = "adm-AdsiProviderContext";
		public const string AdmAdditionalObjectType = "adm-AdditionalObjectType";
		public const string AdmBuiltinObjectGuid = "adm-BuiltinObjectGuid";
		public const string AdmScriptType = "adm-ScriptType";
		public const string AdmScriptDescription = "adm-ScriptDescription";
		public const string AdmScriptText = "adm-ScriptText";
		public const string AdmLocalDataStorageId = "adm-LocalDataStorageId";
		public const string AdmExchangeTaskType = "adm-ExchangeTaskType";
		public const string AdmExchangeAlias = "adm-ExchangeAlias";
		public const string AdmExchangeTargetMail = "adm-ExchangeTargetMail";
		public const string AdmExchangeTargetMailType = "adm-ExchangeTargetMailType";
		public const string AdmExchangeStorageDatabaseGuid = "adm-ExchangeStorageDatabaseGuid";
		public const string AdmExchangeAdminGroupGuid = "adm-ExchangeAdminGroupGuid";
		public const string AdmExchangeMailboxSelectionType = "adm-ExchangeMailboxSelectionType";
		public const string AdmExchangeAllowedMailboxStorageGuids = "adm-ExchangeAllowedMailboxStorageGuids";
		public const string AdmMailNotificationRecipients = "adm-MailNotificationRecipients";
		public const string AdmMailNotificationSubject = "adm-MailNotificationSubject";
		public const string AdmMailNotificationText = "adm-MailNotificationText";
		public const string AdmMailboxStorageSelectionType = "adm-MailboxStorageSelectionType";
		public const string AdmAllowedMailboxStorageDatabasesGuid = "adm-AllowedMailboxStorageDatabasesGuid";
		public const string AdmPasswordGenerationType = "adm-PasswordGenerationType";
		public const string AdmPasswordGenerationMinLength = "adm-PasswordGenerationMinLength";
		public const string AdmPasswordGenerationMaxLength = "adm-PasswordGenerationMaxLength";
		public const string AdmPasswordGenerationUpperLetters = "adm-PasswordGenerationUpperLetters";
		public const string AdmPasswordGenerationLowerLetters = "adm-PasswordGenerationLowerLetters";
		public const string AdmPasswordGenerationSpecialChars = "adm-PasswordGenerationSpecialChars";
		public const string AdmPasswordGenerationDigits = "adm-PasswordGenerationDigits";
		public const string AdmPasswordGenerationOtherChars = "adm-PasswordGenerationOtherChars";
		/// <summary>
		/// adm-CurrentDateTime, adm-RandomInteger and adm-RandomString are in both the calculated
		/// set and the after-deletion list. adm-CurrentDateTime is also in TimestampAttributes,
		/// making it one of only two names in all three; the other is
		/// adm-LastAuthenticatorAppActivationDate.
		/// </summary>
		public const string AdmCurrentDateTime = "adm-CurrentDateTime";
		public const string AdmRandomInteger = "adm-RandomInteger";
		public const string AdmRandomString = "adm-RandomString";
		public const string AdmCustomCommandID = "adm-CustomCommandID";
		public const string AdmCustomCommandConfirmation = "adm-CustomCommandConfirmation";
		public const string AdmCustomCommandIcon = "adm-CustomCommandIcon";
		public const string AdmCustomCommandName = "adm-CustomCommandName";
		/// <summary>
		/// Every AdmInitiator... constant is in both AdaxesCalculatedAttributes and
		/// AdaxesCalculatedRequiredAfterDeletion, in the same order in each. That includes
		/// adm-InitiatorParentDN, adm-InitiatorDomainDN, adm-InitiatorDisplayName and
		/// adm-InitiatorPhone, which are declared further down. There are 43 names: 13 for the
		/// initiator, then 10 each for manager, secretary and assistant. A new initiator field
		/// needs an entry in both collections to match.
		/// </summary>
		public const string AdmInitiatorDN = "adm-InitiatorDN";
		public const string AdmInitiatorSid = "adm-InitiatorSid";
		public const string AdmInitiatorGuid = "adm-InitiatorGuid";
		public const string AdmInitiatorUserName = "adm-InitiatorUserName";
		public const string AdmInitiatorFirstName = "adm-InitiatorFirstName";
		public const string AdmInitiatorLastName = "adm-InitiatorLastName";
		public const string AdmInitiatorFullName = "adm-InitiatorFullName";
		public const string AdmInitiatorEmail = "adm-InitiatorEmail";
		public const string AdmInitiatorMobile = "adm-InitiatorMobile";
		public const string AdmInitiatorManagerEmail = "adm-InitiatorManagerEmail";
		public const string AdmInitiatorManagerFirstName = "adm-InitiatorManagerFirstName";
		public const string AdmInitiatorManagerLastName = "adm-InitiatorManagerLastName";
		public const string AdmInitiatorManagerFullName = "adm-InitiatorManagerFullName";
		public const string AdmInitiatorManagerUserName = "adm-InitiatorManagerUserName";
		public const string AdmInitiatorManagerMobile = "adm-InitiatorManagerMobile";
		public const string AdmInitiatorManagerPhone = "adm-InitiatorManagerPhone";
		public const string AdmInitiatorManagerDN = "adm-InitiatorManagerDN";
		public const string AdmInitiatorManagerDisplayName = "adm-InitiatorManagerDisplayName";
		public const string AdmInitiatorManagerParentDN = "adm-InitiatorManagerParentDN";
		public const string AdmInitiatorSecretaryDN = "adm-InitiatorSecretaryDN";
		public const string AdmInitiatorSecretaryEmail = "adm-InitiatorSecretaryEmail";
		public const string AdmInitiatorSecretaryFirstName = "adm-InitiatorSecretaryFirstName";
		public const string AdmInitiatorSecretaryFullName = "adm-InitiatorSecretaryFullName";
		public const string AdmInitiatorSecretaryLastName = "adm-InitiatorSecretaryLastName";
		public const string AdmInitiatorSecretaryUserName = "adm-InitiatorSecretaryUserName";
		public const string AdmInitiatorSecretaryDisplayName = "adm-InitiatorSecretaryDisplayName";
		public const string AdmInitiatorSecretaryMobile = "adm-InitiatorSecretaryMobile";
		public const string AdmInitiatorSecretaryPhone = "adm-InitiatorSecretaryPhone";
		public const string AdmInitiatorSecretaryParentDN = "adm-InitiatorSecretaryParentDN";
		public const string AdmInitiatorAssistantDN = "adm-InitiatorAssistantDN";
		public const string AdmInitiatorAssistantEmail = "adm-InitiatorAssistantEmail";
		public const string AdmInitiatorAssistantFirstName = "adm-InitiatorAssistantFirstName";
		public const string AdmInitiatorAssistantFullName = "adm-InitiatorAssistantFullName";
		public const string AdmInitiatorAssistantLastName = "adm-InitiatorAssistantLastName";
		public const string AdmInitiatorAssistantUserName = "adm-InitiatorAssistantUserName";
		public const string AdmInitiatorAssistantDisplayName = "adm-InitiatorAssistantDisplayName";
		public const string AdmInitiatorAssistantMobile = "adm-InitiatorAssistantMobile";
		public const string AdmInitiatorAssistantPhone = "adm-InitiatorAssistantPhone";
		public const string AdmInitiatorAssistantParentDN = "adm-InitiatorAssistantParentDN";
		/// <summary>
		/// adm-ParentName through adm-AssistantParentDN, plus adm-WebInterfaceUrl, are 32 names: 4
		/// location names, 9 each for manager, secretary and assistant, and the URL. Each is in
		/// both the calculated set and the after-deletion list. This block has no adm-ManagerDN,
		/// adm-SecretaryDN or adm-AssistantDN, unlike the initiator block.
		/// </summary>
		public const string AdmParentName = "adm-ParentName";
		public const string AdmParentDisplayName = "adm-ParentDisplayName";
		public const string AdmParentDN = "adm-ParentDN";
		public const string AdmDomainDN = "adm-DomainDN";
		public const string AdmManagerEmail = "adm-ManagerEmail";
		public const string AdmManagerFirstName = "adm-ManagerFirstName";
		public const string AdmManagerLastName = "adm-ManagerLastName";
		public const string AdmManagerFullName = "adm-ManagerFullName";
		public const string AdmManagerUserName = "adm-ManagerUserName";
		public const string AdmManagerMobile = "adm-ManagerMobile";
		public const string AdmManagerPhone = "adm-ManagerPhone";
		public const string AdmManagerDisplayName = "adm-ManagerDisplayName";
		public const string AdmManagerParentDN = "adm-ManagerParentDN";
		public const string AdmSecretaryEmail = "adm-SecretaryEmail";
		public const string AdmSecretaryFirstName = "adm-SecretaryFirstName";
		public const string AdmSecretaryFullName = "adm-SecretaryFullName";
		public const string AdmSecretaryLastName = "adm-SecretaryLastName";
		public const string AdmSecretaryUserName = "adm-SecretaryUserName";
		public const string AdmSecretaryDisplayName = "adm-SecretaryDisplayName";
		public const string AdmSecretaryMobile = "adm-SecretaryMobile";
		public const string AdmSecretaryPhone = "adm-SecretaryPhone";
		public const string AdmSecretaryParentDN = "adm-SecretaryParentDN";
		public const string AdmAssistantEmail = "adm-AssistantEmail";
		public const string AdmAssistantFirstName = "adm-AssistantFirstName";
		public const string AdmAssistantFullName = "adm-AssistantFullName";
		public const string AdmAssistantLastName = "adm-AssistantLastName";
		public const string AdmAssistantUserName = "adm-AssistantUserName";
		public const string AdmAssistantDisplayName = "adm-AssistantDisplayName";
		public const string AdmAssistantMobile = "adm-AssistantMobile";
		public const string AdmAssistantPhone = "adm-AssistantPhone";
		public const string AdmAssistantParentDN = "adm-AssistantParentDN";
		public const string AdmWebInterfaceUrl = "adm-WebInterfaceUrl";
		/// <summary>
		/// adm-PasswordExpires, adm-AccountExpiresDaysLeft, adm-PasswordExpiresDaysLeft,
		/// adm-InactivityDuration and adm-WhenMarkedInactive are in the calculated set only. Of
		/// these, adm-PasswordExpires alone is also in TimestampAttributes, so a membership test
		/// there is false for the days-left names.
		/// </summary>
		public const string AdmPasswordExpires = "adm-PasswordExpires";
		public const string AdmAccountExpiresDaysLeft = "adm-AccountExpiresDaysLeft";
		public const string AdmPasswordExpiresDaysLeft = "adm-PasswordExpiresDaysLeft";
		public const string AdmInactivityDuration = "adm-InactivityDuration";
		public const string AdmWhenMarkedInactive = "adm-WhenMarkedInactive";
		public const string AdmConfigurationObjectsContextData = "adm-ConfigurationObjectsContextData";
		public const string AdmInitiatorParentDN = "adm-InitiatorParentDN";
		public const string AdmInitiatorDomainDN = "adm-InitiatorDomainDN";
		public const string AdmOperationDescription = "adm-OperationDescription";
		public const string AdmOperationError = "adm-OperationError";
		public const string AdmOperationReason = "adm-OperationReason";
		public const string AdmUnmanagedAccountsSid = "adm-UnmanagedAccountsSid";
		/// <summary>
		/// The password self-service settings from here to adm-PasswordResetNotificationText, and
		/// the adm-PasswordSelfService... names below, are in none of the collections. That
		/// includes the timestamp-like adm-PasswordSelfServiceUnblockTimestamp.
		/// </summary>
		public const string AdmQuestionsAndAnswersEnabled = "adm-QuestionsAndAnswersEnabled";
		public const string AdmNumberQuestionsToAnswer = "adm-NumberQuestionsToAnswer";
		public const string AdmNumberQuestionsToVerify = "adm-NumberQuestionsToVerify";
		public const string AdmAutoReenrollmentTaskRunNow = "adm-AutoReenrollmentTaskRunNow";
		public const string AdmSecureQuestions = "adm-SecureQuestions";
		public const string AdmNumberUserQuestions = "adm-NumberUserQuestions";
		public const string AdmUserQuestionMinLength = "adm-UserQuestionMinLength";
		public const string AdmAnswerMinLengthEnabled = "adm-AnswerMinLengthEnabled";
		public const string AdmAnswerMinLength = "adm-AnswerMinLength";
		public const string AdmIdenticalAnswersAllowed = "adm-IdenticalAnswersAllowed";
		public const string AdmAnswersAreCaseSensitive = "adm-AnswersAreCaseSensitive";
		public const string AdmAnswerCannotBePartOfQuestion = "adm-AnswerCannotBePartOfQuestion";
		public const string AdmSmsVerificationEnabled = "adm-SmsVerificationEnabled";
		public const string AdmSmsVerificationMessage = "adm-SmsVerificationMessage";
		public const string AdmSmsVerificationNoMobileNumberBypassed = "adm-SmsVerificationNoMobileNumberBypassed";
		public const string AdmEmailVerificationEnabled = "adm-EmailVerificationEnabled";
		public const string AdmEmailVerificationAddress = "adm-EmailVerificationAddress";
		public const string AdmEmailVerificationSubject = "adm-EmailVerificationSubject";
		public const string AdmEmailVerificationMessage = "adm-EmailVerificationMessage";
		public const string AdmEmailVerificationEmptyAddressBypassed = "adm-EmailVerificationEmptyAddressBypassed";
		public const string AdmBlockAccountInvalidAttemptsEnabled = "adm-BlockAccountInvalidAttemptsEnabled";
		public const string AdmBlockAccountInvalidAttemptsNumber = "adm-BlockAccountInvalidAttemptsNumber";
		public const string AdmResetFailedAttemptsEnabled = "adm-ResetFailedAttemptsEnabled";
		public const string AdmResetFailedAttemptsTimespan = "adm-ResetFailedAttemptsTimespan";
		public const string AdmAutoUnblockAccountEnabled = "adm-AutoUnblockAccountEnabled";
		public const string AdmAutoUnblockAccountTimespan = "adm-AutoUnblockAccountTimespan";
		public const string AdmUnlockAccountEnabled = "adm-UnlockAccountEnabled";
		public const string AdmEnrollmentInvitationEnabled = "adm-EnrollmentInvitationEnabled";
		public const string AdmEnrollmentInvitationSubject = "adm-EnrollmentInvitationSubject";
		public const string AdmEnrollmentInvitationText = "adm-EnrollmentInvitationText";
		public const string AdmEnrollmentInvitationFrequency = "adm-EnrollmentInvitationFrequency";
		public const string AdmPasswordResetNotificationEnabled = "adm-PasswordResetNotificationEnabled";
		public const string AdmPasswordResetNotificationSubject = "adm-PasswordResetNotificationSubject";
		public const string AdmPasswordResetNotificationText = "adm-PasswordResetNotificationText";

		public const string AdmPriority = "adm-Priority";
		public const string AdmCaptchaEnabled = "adm-CaptchaEnabled";
		public const string AdmAutoReenrollmentEnabled = "adm-AutoReenrollmentEnabled";
		public const string AdmSendEnrollmentInvitationNow = "adm-SendEnrollmentInvitationNow";
		public const string AdmPasswordAutoGenerationEnabled = "adm-PasswordAutoGenerationEnabled";
		public const string AdmPredefinedSecureQuestions = "adm-PredefinedSecureQuestions";
		public const string AdmSmsVerificationCode = "adm-SmsVerificationCode";
		public const string AdmPasswordSelfServiceEnrollmentPolicyDN = "adm-PasswordSelfServiceEnrollmentPolicyDN";
		public const string AdmPasswordSelfServiceAttemptLog = "adm-PasswordSelfServiceAttemptLog";
		public const string AdmPasswordSelfServiceEnrollmentInfo = "adm-PasswordSelfServiceEnrollmentInfo";
		public const string AdmPasswordSelfServiceUnblockTimestamp = "adm-PasswordSelfServiceUnblockTimestamp"; // obsolete
		public const string AdmPasswordSelfServiceBlockAttemptInfo = "adm-PasswordSelfServiceBlockAttemptInfo";
		public const string AdmPasswordSelfServiceLastInvalidAttemptTime = "adm-PasswordSelfServiceLastInvalidAttemptTime";
		public const string AdmPasswordSelfServiceInvalidAttemptCount = "adm-PasswordSelfServiceInvalidAttemptCount"; // obsolete
		public const string AdmEnrollmentInvitationLastSendTime = "adm-EnrollmentInvitationLastSendTime";
		public const string AdmEnrollmentInvitationLastSendError = "adm-EnrollmentInvitationLastSendError";
		public const string AdmSmsEmailTo = "adm-SmsEmailTo";
		public const string AdmSmsEmailFrom = "adm-SmsEmailFrom";
		public const string AdmSmsEmailSubject = "adm-SmsEmailSubject";
		public const string AdmSmsEmailBody = "adm-SmsEmailBody";
		public const string AdmMobileNumberPropertyName = "adm-MobileNumberPropertyName";
		public const string AdmSmsMessageMaxLength = "adm-SmsMessageMaxLength";
		public const string AdmSmsGatewayType = "adm-SmsGatewayType";
		public const string AdmSmsHttpUrl = "adm-SmsHttpUrl";
		public const string AdmSmsHttpMethod = "adm-SmsHttpMethod";
		public const string AdmSmsHttpHeader = "adm-SmsHttpHeader";
		public const string AdmSmsHttpBody = "adm-SmsHttpBody";
		public const string AdmSmsHttpBodyEscaping = "adm-SmsHttpBodyEscaping";
		public const string AdmSmsHttpSkipResponseParsing = "adm-SmsHttpSkipResponseParsing";
		public const string AdmMobileNumbers = "adm-MobileNumbers";
		public const string AdmMobileNumber = "adm-MobileNumber";
		public const string AdmSmsText = "adm-SmsText";
		public const string AdmAsyncMode = "adm-AsyncMode";
		public const string AdmSyncRootOwnerDN = "adm-SyncRootOwnerDN";
		public const string AdmSyncRootOwnerDnsHostName = "adm-SyncRootOwnerDnsHostName";
		public const string AdmSyncRootSuccessorDnsHostName = "adm-SyncRootSuccessorDnsHostName";
		public const string AdmSyncRootLastAccessTime = "adm-SyncRootLastAccessTime";
		public const string AdmSyncRootOwnerPermanent = "adm-SyncRootOwnerPermanent";
		public const string AdmSyncRootOriginalOwnerDnsHostName = "adm-SyncRootOriginalOwnerDnsHostName";

		public const string AdmWinlogonResetPasswordEnabled = "adm-WinlogonResetPasswordEnabled";
		public const string AdmWinlogonResetPasswordText = "adm-WinlogonResetPasswordText";
		public const string AdmWinlogonResetPasswordLinkText = "adm-WinlogonResetPasswordLinkText";
		public const string AdmWinlogonResetPasswordWebUiUrl = "adm-WinlogonResetPasswordWebUiUrl";
		public const string AdmWinlogonResetPasswordSettingsPriority = "adm-WinlogonResetPasswordSettingsPriority";

		public const string AdmEnrollSysNotificationEnabled = "adm-EnrollSysNotificationEnabled";
		public const string AdmEnrollSysNotificationIntervalMins = "adm-EnrollSysNotificationIntervalMins";
		public const string AdmEnrollSysNotificationTitle = "adm-EnrollSysNotificationTitle";
		public const string AdmEnrollSysNotificationText = "adm-EnrollSysNotificationText";
		public const string AdmEnrollSysNotificationUrl = "adm-EnrollSysNotificationUrl";
		public const string AdmEnrollSysNotificationProxy = "adm-EnrollSysNotificationProxy";
		public const string AdmEnrollSysNotificationMenuEnroll = "adm-EnrollSysNotificationMenuEnroll";
		public const string AdmEnrollSysNotificationMenuExit = "adm-EnrollSysNotificationMenuExit";

		public const string AdmUpdateCredentialsCacheEnabled = "adm-UpdateCredentialsCacheEnabled";
		public const string AdmOfflinePasswordResetEnabled = "adm-OfflinePasswordResetEnabled";
		public const string AdmOfflineSelfPasswordResetSettings = "adm-OfflineSelfPasswordResetSettings";
		public const string AdmCredentialsCacheDisabledNotifications = "adm-CredentialsCacheDisabledNotifications";
		public const string AdmUpdateCredentialsCacheErrorEnabled = "adm-UpdateCredentialsCacheErrorEnabled";
		public const string AdmUpdateCredentialsCacheError = "adm-UpdateCredentialsCacheError";
		public const string AdmOfflinePasswordResetInvalidResponseKeyError = "adm-OfflinePasswordResetInvalidResponseKeyError";

		public const string AdmFileVaultSyncPromptEnabled = "adm-FileVaultSyncPromptEnabled";
		public const string AdmFileVaultSyncPromptSettings = "adm-FileVaultSyncPromptSettings";

		public const string AdmEntraIdIntegrationEnabled = "adm-EntraIdIntegrationEnabled";
		public const string AdmEntraIdIntegrationDomains = "adm-EntraIdIntegrationDomains";
		public const string AdmLastSyncResult = "adm-LastSyncResult";
		public const string AdmSelfServiceClientSyncRunNow = "adm-SelfServiceClientSyncRunNow";

		/// <summary>
		/// Each of the five request stages (Initiated, Approved, Denied, Cancelled, Failed) has its
		/// own Subject, Header and Footer template name and its own adm-RequestEmailDisabled...
		/// name. The font name and size are single names shared by all stages. None of these is in
		/// a collection.
		/// </summary>
		public const string AdmRequestEmailTemplateInitiatedSubject = "adm-RequestEmailTemplateInitiatedSubject";
		public const string AdmRequestEmailTemplateInitiatedHeader = "adm-RequestEmailTemplateInitiatedHeader";
		public const string AdmRequestEmailTemplateInitiatedFooter = "adm-RequestEmailTemplateInitiatedFooter";
		public const string AdmRequestEmailTemplateApprovedSubject = "adm-RequestEmailTemplateApprovedSubject";
		public const string AdmRequestEmailTemplateApprovedHeader = "adm-RequestEmailTemplateApprovedHeader";
		public const string AdmRequestEmailTemplateApprovedFooter = "adm-RequestEmailTemplateApprovedFooter";
		public const string AdmRequestEmailTemplateDeniedSubject = "adm-RequestEmailTemplateDeniedSubject";
		public const string AdmRequestEmailTemplateDeniedHeader = "adm-RequestEmailTemplateDeniedHeader";
		public const string AdmRequestEmailTemplateDeniedFooter = "adm-RequestEmailTemplateDeniedFooter";
		public const string AdmRequestEmailTemplateCancelledSubject = "adm-RequestEmailTemplateCancelledSubject";
		public const string AdmRequestEmailTemplateCancelledHeader = "adm-RequestEmailTemplateCancelledHeader";
		public const string AdmRequestEmailTemplateCancelledFooter = "adm-RequestEmailTemplateCancelledFooter";
		public const string AdmRequestEmailTemplateFailedSubject = "adm-RequestEmailTemplateFailedSubject";
		public const string AdmRequestEmailTemplateFailedHeader = "adm-RequestEmailTemplateFailedHeader";
		public const string AdmRequestEmailTemplateFailedFooter = "adm-RequestEmailTemplateFailedFooter";
		public const string AdmRequestEmailDisabledInitiated = "adm-RequestEmailDisabledInitiated";
		public const string AdmRequestEmailDisabledApproved = "adm-RequestEmailDisabledApproved";
		public const string AdmRequestEmailDisabledDenied = "adm-RequestEmailDisabledDenied";
		public const string AdmRequestEmailDisabledCancelled = "adm-RequestEmailDisabledCancelled";
		public const string AdmRequestEmailDisabledFailed = "adm-RequestEmailDisabledFailed";
		public const string AdmRequestEmailTemplateFontName = "adm-RequestEmailTemplateFontName";
		public const string AdmRequestEmailTemplateFontSize = "adm-RequestEmailTemplateFontSize";

		/// <summary>
		/// None of the adm-Schedule... or adm-ScheduledTask... names is in TimestampAttributes,
		/// even though several end in DateTime. A membership test there returns false for
		/// adm-ScheduledTaskLastRunDateTime, for example.
		/// </summary>
		public const string AdmSchedulePeriodType = "adm-SchedulePeriodType";
		public const string AdmScheduleNumOfPeriods = "adm-ScheduleNumOfPeriods";
		public const string AdmScheduleStartDateTime = "adm-ScheduleStartDateTime";
		public const string AdmScheduleWeekDays = "adm-ScheduleWeekDays";
		public const string AdmScheduleMonthDay = "adm-ScheduleMonthDay";
		public const string AdmScheduleDeleteTaskAfterExecution = "adm-ScheduleDeleteTaskAfterExecution";
		public const string AdmScheduledTaskID = "adm-ScheduledTaskID";
		public const string AdmScheduledTaskRunNow = "adm-ScheduledTaskRunNow";
		public const string AdmScheduledTaskName = "adm-ScheduledTaskName";
		public const string AdmScheduledTaskLastRunDateTime = "adm-ScheduledTaskLastRunDateTime";
		public const string AdmScheduledTaskLastStartDateTime = "adm-ScheduledTaskLastStartDateTime";
		public const string AdmScheduledTaskLastFinishDateTime = "adm-ScheduledTaskLastFinishDateTime";
		public const string AdmScheduledTaskAbortDateTime = "adm-ScheduledTaskAbortDateTime";
		public const string AdmScheduledTaskNotBeforeDateTime = "adm-ScheduledTaskNotBeforeDateTime";
		public const string AdmExpirationType = "adm-ExpirationType";
		public const string AdmExpirationOperator = "adm-ExpirationOperator";
		public const string AdmPeriodOperator = "adm-PeriodOperator";
		public const string AdmPeriodValue = "adm-PeriodValue";
		public const string AdmProtectedFromDeletion = "adm-ProtectedFromDeletion";

		/// <summary>
		/// adm-CustomAttributeText1 to Text50 are in AdaxesCustomAttributes and in no other
		/// collection; the array lists them first, in numeric order.
		/// </summary>
		public const string AdmCustomAttributeText1 = "adm-CustomAttributeText1";
		public const string AdmCustomAttributeText2 = "adm-CustomAttributeText2";
		public const string AdmCustomAttributeText3 = "adm-CustomAttributeText3";
		public const string AdmCustomAttributeText4 = "adm-CustomAttributeText4";
		public const string AdmCustomAttributeText5 = "adm-CustomAttributeText5";
		public const string AdmCustomAttributeText6 = "adm-CustomAttributeText6";
		public const string AdmCustomAttributeText7 = "adm-CustomAttributeText7";
		public const string AdmCustomAttributeText8 = "adm-CustomAttributeText8";
		public const string AdmCustomAttributeText9 = "adm-CustomAttributeText9";
		public const string AdmCustomAttributeText10 = "adm-CustomAttributeText10";
		public const string AdmCustomAttributeText11 = "adm-CustomAttributeText11";
		public const string AdmCustomAttributeText12 = "adm-CustomAttributeText12";
		public const string AdmCustomAttributeText13 = "adm-CustomAttributeText13";
		public const string AdmCustomAttributeText14 = "adm-CustomAttributeText14";
		public const string AdmCustomAttributeText15 = "adm-CustomAttributeText15";
		public const string AdmCustomAttributeText16 = "adm-CustomAttributeText16";
		public const string AdmCustomAttributeText17 = "adm-CustomAttributeText17";
		public const string AdmCustomAttributeText18 = "adm-CustomAttributeText18";
		public const string AdmCustomAttributeText19 = "adm-CustomAttributeText19";
		public const string AdmCustomAttributeText20 = "adm-CustomAttributeText20";
		public const string AdmCustomAttributeText21 = "adm-CustomAttributeText21";
		public const string AdmCustomAttributeText22 = "adm-CustomAttributeText22";
		public const string AdmCustomAttributeText23 = "adm-CustomAttributeText23";
		public const string AdmCustomAttributeText24 = "adm-CustomAttributeText24";
		public const string AdmCustomAttributeText25 = "adm-CustomAttributeText25";
		public const string AdmCustomAttributeText26 = "adm-CustomAttributeText26";
		public const string AdmCustomAttributeText27 = "adm-CustomAttributeText27";
		public const string AdmCustomAttributeText28 = "adm-CustomAttributeText28";
		public const string AdmCustomAttributeText29 = "adm-CustomAttributeText29";
		public const string AdmCustomAttributeText30 = "adm-CustomAttributeText30";
		public const string AdmCustomAttributeText31 = "adm-CustomAttributeText31";
		public const string AdmCustomAttributeText32 = "adm-CustomAttributeText32";
		public const string AdmCustomAttributeText33 = "adm-CustomAttributeText33";
		public const string AdmCustomAttributeText34 = "adm-CustomAttributeText34";
		public const string AdmCustomAttributeText35 = "adm-CustomAttributeText35";
		public const string AdmCustomAttributeText36 = "adm-CustomAttributeText36";
		public const string AdmCustomAttributeText37 = "adm-CustomAttributeText37";
		public const string AdmCustomAttributeText38 = "adm-CustomAttributeText38";
		public const string AdmCustomAttributeText39 = "adm-CustomAttributeText39";
		public const string AdmCustomAttributeText40 = "adm-CustomAttributeText40";
		public const string AdmCustomAttributeText41 = "adm-CustomAttributeText41";
		public const string AdmCustomAttributeText42 = "adm-CustomAttributeText42";
		public const string AdmCustomAttributeText43 = "adm-CustomAttributeText43";
		public const string AdmCustomAttributeText44 = "adm-CustomAttributeText44";
		public const string AdmCustomAttributeText45 = "adm-CustomAttributeText45";
		public const string AdmCustomAttributeText46 = "adm-CustomAttributeText46";
		public const string AdmCustomAttributeText47 = "adm-CustomAttributeText47";
		public const string AdmCustomAttributeText48 = "adm-CustomAttributeText48";
		public const string AdmCustomAttributeText49 = "adm-CustomAttributeText49";
		public const string AdmCustomAttributeText50 = "adm-CustomAttributeText50";

		/// <summary>
		/// adm-CustomAttributeTextMultiValue1 to 10 continue with 11 to 20, which are declared much
		/// further down. AdaxesCustomAttributes lists all twenty together, right after the fifty
		/// single-valued text names.
		/// </summary>
		public const string AdmCustomAttributeTextMultiValue1 = "adm-CustomAttributeTextMultiValue1";
		public const string AdmCustomAttributeTextMultiValue2 = "adm-CustomAttributeTextMultiValue2";
		public const string AdmCustomAttributeTextMultiValue3 = "adm-CustomAttributeTextMultiValue3";
		public const string AdmCustomAttributeTextMultiValue4 = "adm-CustomAttributeTextMultiValue4";
		public const string AdmCustomAttributeTextMultiValue5 = "adm-CustomAttributeTextMultiValue5";
		public const string AdmCustomAttributeTextMultiValue6 = "adm-CustomAttributeTextMultiValue6";
		public const string AdmCustomAttributeTextMultiValue7 = "adm-CustomAttributeTextMultiValue7";
		public const string AdmCustomAttributeTextMultiValue8 = "adm-CustomAttributeTextMultiValue8";
		public const string AdmCustomAttributeTextMultiValue9 = "adm-CustomAttributeTextMultiValue9";
		public const string AdmCustomAttributeTextMultiValue10 = "adm-CustomAttributeTextMultiValue10";

		public const string AdmCustomAttributeInt1 = "adm-CustomAttributeInt1";
		public const string AdmCustomAttributeInt2 = "adm-CustomAttributeInt2";
		public const string AdmCustomAttributeInt3 = "adm-CustomAttributeInt3";
		public const string AdmCustomAttributeInt4 = "adm-CustomAttributeInt4";
		public const string AdmCustomAttributeInt5 = "adm-CustomAttributeInt5";

		/// <summary>
		/// Only the fifteen Timestamp custom names are also in TimestampAttributes. The twenty-five
		/// Date names below are not, so a membership test there returns false for them.
		/// </summary>
		public const string AdmCustomAttributeTimestamp1 = "adm-CustomAttributeTimestamp1";
		public const string AdmCustomAttributeTimestamp2 = "adm-CustomAttributeTimestamp2";
		public const string AdmCustomAttributeTimestamp3 = "adm-CustomAttributeTimestamp3";
		public const string AdmCustomAttributeTimestamp4 = "adm-CustomAttributeTimestamp4";
		public const string AdmCustomAttributeTimestamp5 = "adm-CustomAttributeTimestamp5";
		public const string AdmCustomAttributeTimestamp6 = "adm-CustomAttributeTimestamp6";
		public const string AdmCustomAttributeTimestamp7 = "adm-CustomAttributeTimestamp7";
		public const string AdmCustomAttributeTimestamp8 = "adm-CustomAttributeTimestamp8";
		public const string AdmCustomAttributeTimestamp9 = "adm-CustomAttributeTimestamp9";
		public const string AdmCustomAttributeTimestamp10 = "adm-CustomAttributeTimestamp10";
		public const string AdmCustomAttributeTimestamp11 = "adm-CustomAttributeTimestamp11";
		public const string AdmCustomAttributeTimestamp12 = "adm-CustomAttributeTimestamp12";
		public const string AdmCustomAttributeTimestamp13 = "adm-CustomAttributeTimestamp13";
		public const string AdmCustomAttributeTimestamp14 = "adm-CustomAttributeTimestamp14";
		public const string AdmCustomAttributeTimestamp15 = "adm-CustomAttributeTimestamp15";

		public const string AdmCustomAttributeDate1 = "adm-CustomAttributeDate1";
		public const string AdmCustomAttributeDate2 = "adm-CustomAttributeDate2";
		public const string AdmCustomAttributeDate3 = "adm-CustomAttributeDate3";
		public const string AdmCustomAttributeDate4 = "adm-CustomAttributeDate4";
		public const string AdmCustomAttributeDate5 = "adm-CustomAttributeDate5";
		public const string AdmCustomAttributeDate6 = "adm-CustomAttributeDate6";
		public const string AdmCustomAttributeDate7 = "adm-CustomAttributeDate7";
		public const string AdmCustomAttributeDate8 = "adm-CustomAttributeDate8";
		public const string AdmCustomAttributeDate9 = "adm-CustomAttributeDate9";
		public const string AdmCustomAttributeDate10 = "adm-CustomAttributeDate10";
		public const string AdmCustomAttributeDate11 = "adm-CustomAttributeDate11";
		public const string AdmCustomAttributeDate12 = "adm-CustomAttributeDate12";
		public const string AdmCustomAttributeDate13 = "adm-CustomAttributeDate13";
		public const string AdmCustomAttributeDate14 = "adm-CustomAttributeDate14";
		public const string AdmCustomAttributeDate15 = "adm-CustomAttributeDate15";
		public const string AdmCustomAttributeDate16 = "adm-CustomAttributeDate16";
		public const string AdmCustomAttributeDate17 = "adm-CustomAttributeDate17";
		public const string AdmCustomAttributeDate18 = "adm-CustomAttributeDate18";
		public const string AdmCustomAttributeDate19 = "adm-CustomAttributeDate19";
		public const string AdmCustomAttributeDate20 = "adm-CustomAttributeDate20";
		public const string AdmCustomAttributeDate21 = "adm-CustomAttributeDate21";
		public const string AdmCustomAttributeDate22 = "adm-CustomAttributeDate22";
		public const string AdmCustomAttributeDate23 = "adm-CustomAttributeDate23";
		public const string AdmCustomAttributeDate24 = "adm-CustomAttributeDate24";
		public const string AdmCustomAttributeDate25 = "adm-CustomAttributeDate25";

		/// <summary>
		/// adm-CustomAttributeBoolean1 to 40 and Binary1 to 15 are in AdaxesCustomAttributes and in
		/// no other collection.
		/// </summary>
		public const string AdmCustomAttributeBoolean1 = "adm-CustomAttributeBoolean1";
		public const string AdmCustomAttributeBoolean2 = "adm-CustomAttributeBoolean2";
		public const string AdmCustomAttributeBoolean3 = "adm-CustomAttributeBoolean3";
		public const string AdmCustomAttributeBoolean4 = "adm-CustomAttributeBoolean4";
		public const string AdmCustomAttributeBoolean5 = "adm-CustomAttributeBoolean5";
		public const string AdmCustomAttributeBoolean6 = "adm-CustomAttributeBoolean6";
		public const string AdmCustomAttributeBoolean7 = "adm-CustomAttributeBoolean7";
		public const string AdmCustomAttributeBoolean8 = "adm-CustomAttributeBoolean8";
		public const string AdmCustomAttributeBoolean9 = "adm-CustomAttributeBoolean9";
		public const string AdmCustomAttributeBoolean10 = "adm-CustomAttributeBoolean10";
		public const string AdmCustomAttributeBoolean11 = "adm-CustomAttributeBoolean11";
		public const string AdmCustomAttributeBoolean12 = "adm-CustomAttributeBoolean12";
		public const string AdmCustomAttributeBoolean13 = "adm-CustomAttributeBoolean13";
		public const string AdmCustomAttributeBoolean14 = "adm-CustomAttributeBoolean14";
		public const string AdmCustomAttributeBoolean15 = "adm-CustomAttributeBoolean15";
		public const string AdmCustomAttributeBoolean16 = "adm-CustomAttributeBoolean16";
		public const string AdmCustomAttributeBoolean17 = "adm-CustomAttributeBoolean17";
		public const string AdmCustomAttributeBoolean18 = "adm-CustomAttributeBoolean18";
		public const string AdmCustomAttributeBoolean19 = "adm-CustomAttributeBoolean19";
		public const string AdmCustomAttributeBoolean20 = "adm-CustomAttributeBoolean20";
		public const string AdmCustomAttributeBoolean21 = "adm-CustomAttributeBoolean21";
		public const string AdmCustomAttributeBoolean22 = "adm-CustomAttributeBoolean22";
		public const string AdmCustomAttributeBoolean23 = "adm-CustomAttributeBoolean23";
		public const string AdmCustomAttributeBoolean24 = "adm-CustomAttributeBoolean24";
		public const string AdmCustomAttributeBoolean25 = "adm-CustomAttributeBoolean25";
		public const string AdmCustomAttributeBoolean26 = "adm-CustomAttributeBoolean26";
		public const string AdmCustomAttributeBoolean27 = "adm-CustomAttributeBoolean27";
		public const string AdmCustomAttributeBoolean28 = "adm-CustomAttributeBoolean28";
		public const string AdmCustomAttributeBoolean29 = "adm-CustomAttributeBoolean29";
		public const string AdmCustomAttributeBoolean30 = "adm-CustomAttributeBoolean30";
		public const string AdmCustomAttributeBoolean31 = "adm-CustomAttributeBoolean31";
		public const string AdmCustomAttributeBoolean32 = "adm-CustomAttributeBoolean32";
		public const string AdmCustomAttributeBoolean33 = "adm-CustomAttributeBoolean33";
		public const string AdmCustomAttributeBoolean34 = "adm-CustomAttributeBoolean34";
		public const string AdmCustomAttributeBoolean35 = "adm-CustomAttributeBoolean35";
		public const string AdmCustomAttributeBoolean36 = "adm-CustomAttributeBoolean36";
		public const string AdmCustomAttributeBoolean37 = "adm-CustomAttributeBoolean37";
		public const string AdmCustomAttributeBoolean38 = "adm-CustomAttributeBoolean38";
		public const string AdmCustomAttributeBoolean39 = "adm-CustomAttributeBoolean39";
		public const string AdmCustomAttributeBoolean40 = "adm-CustomAttributeBoolean40";

		public const string AdmCustomAttributeBinary1 = "adm-CustomAttributeBinary1";
		public const string AdmCustomAttributeBinary2 = "adm-CustomAttributeBinary2";
		public const string AdmCustomAttributeBinary3 = "adm-CustomAttributeBinary3";
		public const string AdmCustomAttributeBinary4 = "adm-CustomAttributeBinary4";
		public const string AdmCustomAttributeBinary5 = "adm-CustomAttributeBinary5";
		public const string AdmCustomAttributeBinary6 = "adm-CustomAttributeBinary6";
		public const string AdmCustomAttributeBinary7 = "adm-CustomAttributeBinary7";
		public const string AdmCustomAttributeBinary8 = "adm-CustomAttributeBinary8";
		public const string AdmCustomAttributeBinary9 = "adm-CustomAttributeBinary9";
		public const string AdmCustomAttributeBinary10 = "adm-CustomAttributeBinary10";
		public const string AdmCustomAttributeBinary11 = "adm-CustomAttributeBinary11";
		public const string AdmCustomAttributeBinary12 = "adm-CustomAttributeBinary12";
		public const string AdmCustomAttributeBinary13 = "adm-CustomAttributeBinary13";
		public const string AdmCustomAttributeBinary14 = "adm-CustomAttributeBinary14";
		public const string AdmCustomAttributeBinary15 = "adm-CustomAttributeBinary15";

		/// <summary>
		/// adm-CustomAttributeObject1 to 15 and ObjectMultiValue1 to 5 are the custom names that
		/// also appear in BackendDNAttributes. That set's only other entry is
		/// adm-ManagedByListGuids, giving 21 names compared without regard to case.
		/// </summary>
		public const string AdmCustomAttributeObject1 = "adm-CustomAttributeObject1";
		public const string AdmCustomAttributeObject2 = "adm-CustomAttributeObject2";
		public const string AdmCustomAttributeObject3 = "adm-CustomAttributeObject3";
		public const string AdmCustomAttributeObject4 = "adm-CustomAttributeObject4";
		public const string AdmCustomAttributeObject5 = "adm-CustomAttributeObject5";
		public const string AdmCustomAttributeObject6 = "adm-CustomAttributeObject6";
		public const string AdmCustomAttributeObject7 = "adm-CustomAttributeObject7";
		public const string AdmCustomAttributeObject8 = "adm-CustomAttributeObject8";
		public const string AdmCustomAttributeObject9 = "adm-CustomAttributeObject9";
		public const string AdmCustomAttributeObject10 = "adm-CustomAttributeObject10";
		public const string AdmCustomAttributeObject11 = "adm-CustomAttributeObject11";
		public const string AdmCustomAttributeObject12 = "adm-CustomAttributeObject12";
		public const string AdmCustomAttributeObject13 = "adm-CustomAttributeObject13";
		public const string AdmCustomAttributeObject14 = "adm-CustomAttributeObject14";
		public const string AdmCustomAttributeObject15 = "adm-CustomAttributeObject15";

		public const string AdmCustomAttributeObjectMultiValue1 = "adm-CustomAttributeObjectMultiValue1";
		public const string AdmCustomAttributeObjectMultiValue2 = "adm-CustomAttributeObjectMultiValue2";
		public const string AdmCustomAttributeObjectMultiValue3 = "adm-CustomAttributeObjectMultiValue3";
		public const string AdmCustomAttributeObjectMultiValue4 = "adm-CustomAttributeObjectMultiValue4";
		public const string AdmCustomAttributeObjectMultiValue5 = "adm-CustomAttributeObjectMultiValue5";

		public const string AdmHintText = "adm-HintText";
		public const string AdmPropertyInfoMode = "adm-PropertyInfoMode";
		public const string AdmHelpText = "adm-HelpText";

		public const string AdmPropertyIntValue = "adm-PropertyIntValue";
		public const string AdmPropertyIntValueMask = "adm-PropertyIntValueMask";
		public const string AdmManagerCanUpdateMembershipViaNativeTools = "adm-ManagerCanUpdateMembershipViaNativeTools";
		public const string AdmApprovalCommandID = "adm-ApprovalCommandID";
		/// <summary>
		/// The adm-MsExch... values keep the adm- prefix followed by a capital M. The four plain
		/// msExch... names mixed in, msExchLitigationHoldDate through msExchRetentionURL, start
		/// with a lowercase m. None of them is in a collection.
		/// </summary>
		public const string AdmMsExchEmailAddressPolicyEnabled = "adm-MsExchEmailAddressPolicyEnabled";
		public const string AdmMsExchSendAs = "adm-MsExchSendAs";
		public const string AdmMsExchMailboxCalendarSettings = "adm-MsExchMailboxCalendarSettings";
		public const string AdmMsExchMailboxCalendarPermissions = "adm-MsExchMailboxCalendarPermissions";
		public const string AdmMsExchMailboxAutoReplyConfiguration = "adm-MsExchMailboxAutoReplyConfiguration";
		public const string AdmMsExchOwaEnabled = "adm-MsExchOwaEnabled";
		public const string AdmMsExchMapiEnabled = "adm-MsExchMapiEnabled";
		public const string AdmMsExchRetentionHoldEnabled = "adm-MsExchRetentionHoldEnabled";
		public const string AdmMsExchLitigationHoldEnabled = "adm-MsExchLitigationHoldEnabled";
		public const string MsExchLitigationHoldDate = "msExchLitigationHoldDate";
		public const string MsExchLitigationHoldOwner = "msExchLitigationHoldOwner";
		public const string MsExchRetentionComment = "msExchRetentionComment";
		public const string MsExchRetentionURL = "msExchRetentionURL";
		public const string AdmMsExchLitigationHoldDuration = "adm-MsExchLitigationHoldDuration";
		public const string AdmMsExchOutlookAppEnabled = "adm-MsExchOutlookAppEnabled";
		public const string AdmMsExchPop3Enabled = "adm-MsExchPop3Enabled";
		public const string AdmMsExchPop3UseProtocolDefaults = "adm-MsExchPop3UseProtocolDefaults";
		public const string AdmMsExchPop3MsgRetrievalMimeFormat = "adm-MsExchPop3MsgRetrievalMimeFormat";
		public const string AdmMsExchPop3LegacyParameters = "adm-MsExchPop3LegacyParameters";
		public const string AdmMsExchImapEnabled = "adm-MsExchImapEnabled";
		public const string AdmMsExchImapUseProtocolDefaults = "adm-MsExchImapUseProtocolDefaults";
		public const string AdmMsExchImapMsgRetrievalMimeFormat = "adm-MsExchImapMsgRetrievalMimeFormat";
		public const string AdmMsExchImapLegacyParameters = "adm-MsExchImapLegacyParameters";
		public const string AdmMsExchActiveSyncEnabled = "adm-MsExchActiveSyncEnabled";
		public const string AdmMsExchMobileDevices = "adm-MsExchMobileDevices";
		public const string AdmMsExchUMEnabled = "adm-MsExchUMEnabled";
		public const string AdmMsExchUMResetPinParams = "adm-MsExchUMResetPinParams";
		public const string AdmMsExchUMExtentions = "adm-MsExchUMExtentions";
		public const string AdmMsExchUMAutoSpeechRecognitionEnabled = "adm-MsExchUMAutoSpeechRecognitionEnabled";
		public const string AdmMsExchUMFaxEnabled = "adm-MsExchUMFaxEnabled";
		public const string AdmMsExchUMAnonymousCanLeaveMessages = "adm-MsExchUMAnonymousCanLeaveMessages";
		public const string AdmMsExchUMCallAnswerRulesEnabled = "adm-MsExchUMCallAnswerRulesEnabled";
		public const string AdmMsExchArchiveEnabled = "adm-MsExchArchiveEnabled";
		public const string AdmMsExchOmaEnabled = "adm-MsExchOmaEnabled";
		public const string AdmMsExchUdnEnabled = "adm-MsExchUdnEnabled";
		public const string AdmMsExchUisEnabled = "adm-MsExchUisEnabled";
		public const string AdmMsExchResourceDelegates = "adm-MsExchResourceDelegates";
		public const string AdmMsExchForwardRequestsToDelegates = "adm-MsExchForwardRequestsToDelegates";
		public const string AdmMsExchInPolicyRequestsProcessingMode = "adm-MsExchInPolicyRequestsProcessingMode";
		public const string AdmMsExchInPolicyBookFromMode = "adm-MsExchInPolicyBookFromMode";
		public const string AdmMsExchInPolicyBookFrom = "adm-MsExchInPolicyBookFrom";
		public const string AdmMsExchInPolicyRequestFromMode = "adm-MsExchInPolicyRequestFromMode";
		public const string AdmMsExchInPolicyRequestFrom = "adm-MsExchInPolicyRequestFrom";
		public const string AdmMsExchOutPolicyRequestFromMode = "adm-MsExchOutPolicyRequestFromMode";
		public const string AdmMsExchOutPolicyRequestFrom = "adm-MsExchOutPolicyRequestFrom";
		public const string AdmMsExchAllowRecurringMeetings = "adm-MsExchAllowRecurringMeetings";
		public const string AdmMsExchAllowConflicts = "adm-MsExchAllowConflicts";
		public const string AdmMsExchScheduleOnlyDuringWorkHours = "adm-MsExchScheduleOnlyDuringWorkHours";
		public const string AdmMsExchEnforceSchedulingHorizon = "adm-MsExchEnforceSchedulingHorizon";
		public const string AdmMsExchBookingWindowInDays = "adm-MsExchBookingWindowInDays";
		public const string AdmMsExchMaximumDurationInMinutes = "adm-MsExchMaximumDurationInMinutes";
		public const string AdmMsExchMeetingOrganizerReply = "adm-MsExchMeetingOrganizerReply";
		public const string AdmMsExchSendOrganizerInfoOnRequestDeclined = "adm-MsExchSendOrganizerInfoOnRequestDeclined";
		public const string AdmMsExchDeleteAttachments = "adm-MsExchDeleteAttachments";
		public const string AdmMsExchDeleteComments = "adm-MsExchDeleteComments";
		public const string AdmMsExchDeleteSubject = "adm-MsExchDeleteSubject";
		public const string AdmMsExchDeleteNonCalendarItems = "adm-MsExchDeleteNonCalendarItems";
		public const string AdmMsExchAddOrganizerToSubject = "adm-MsExchAddOrganizerToSubject";
		public const string AdmMsExchRemovePrivateProperty = "adm-MsExchRemovePrivateProperty";
		public const string AdmMsExchTentativePendingApproval = "adm-MsExchTentativePendingApproval";
		public const string AdmMoveExchangeMailboxActionMode = "adm-MoveExchangeMailboxActionMode";
		public const string AdmPrimaryMailboxTargetDatabaseGuid = "adm-PrimaryMailboxTargetDatabaseGuid";
		public const string AdmArchiveMailboxTargetDatabaseGuid = "adm-ArchiveMailboxTargetDatabaseGuid";
		public const string AdmBadItemLimit = "adm-BadItemLimit";
		public const string AdmLargeItemLimit = "adm-LargeItemLimit";
		public const string AdmExportExchangeMailboxActionMode = "adm-ExportExchangeMailboxActionMode";
		public const string AdmExportExchangeMailboxFilePath = "adm-ExportExchangeMailboxFilePath";
		public const string AdmLyncEnable = "adm-LyncEnable";
		public const string AdmLyncPool = "adm-LyncPool";
		public const string AdmLyncSipAddress = "adm-LyncSipAddress";
		public const string AdmLyncTelephonyOptions = "adm-LyncTelephonyOptions";
		public const string AdmLyncLineUri = "adm-LyncLineUri";
		public const string AdmLyncPolicies = "adm-LyncPolicies";
		public const string AdmLyncLineServerUri = "adm-LyncLineServerUri";
		public const string AdmLyncVoicePolicy = "adm-LyncVoicePolicy";
		public const string AdmLyncDialPlanPolicy = "adm-LyncDialPlanPolicy";
		public const string AdmO365ServiceInfo = "adm-O365ServiceInfo";
		public const string AdmO365SkuInfo = "adm-O365SkuInfo";
		public const string AdmO365SkuServices = "adm-O365SkuServices";
		public const string AdmO365TenantGuid = "adm-O365TenantGuid";
		public const string AdmO365TenantCompanyInfo = "adm-O365TenantCompanyInfo";
		public const string AdmO365TenantDomains = "adm-O365TenantDomains";
		public const string AdmO365TenantSynchronizePasswords = "adm-O365TenantSynchronizePasswords";
		public const string AdmO365TenantDisplayTemporaryPasswords = "adm-O365TenantDisplayTemporaryPasswords";
		public const string AdmO365TenantEmailTemporaryPasswords = "adm-O365TenantEmailTemporaryPasswords";
		public const string AdmO365TenantTemporaryPasswordsRecipients = "adm-O365TenantTemporaryPasswordsRecipients";
		public const string AdmO365TenantSkus = "adm-O365TenantSkus";
		public const string AdmO365TenantEnableRemoteMailboxes = "adm-O365TenantEnableRemoteMailboxes";
		public const string AdmO365TenantDisableRemoteMailboxes = "adm-O365TenantDisableRemoteMailboxes";
		public const string AdmO365TenantRemoteRoutingAddressTemplate = "adm-O365TenantRemoteRoutingAddressTemplate";
		public const string AdmO365TenantNationalCloud = "adm-O365TenantNationalCloud";
		public const string AdmO365TenantAppDisplayName = "adm-O365TenantAppDisplayName";
		public const string AdmO365TenantWhenNextStamping = "adm-O365TenantWhenNextStamping";
		public const string AdmAssociatedO365Tenant = "adm-AssociatedO365Tenant";
		public const string AdmAssociatedO365TenantDisplayName = "adm-AssociatedO365TenantDisplayName";
		public const string AdmO365ObjectId = "adm-O365ObjectId";
		public const string AdmO365ExchangeRecipientType = "adm-O365ExchangeRecipientType";
		public const string AdmO365ExchangeRecipientTypeDetails = "adm-O365ExchangeRecipientTypeDetails";
		public const string AdmO365ExchangeObjectId = "adm-O365ExchangeObjectId";
		public const string AdmO365LastKnownAssociatedTenantId = "adm-O365LastKnownAssociatedTenantId";
		/// <summary>
		/// Of the adm-O365Account... names, Location, Licenses and Blocked, together with
		/// adm-AssociatedO365Tenant, are in the calculated set. OperationType, InitialPassword and
		/// LastDirSyncTime are not in any collection.
		/// </summary>
		public const string AdmO365AccountOperationType = "adm-O365AccountOperationType";
		public const string AdmO365AccountLocation = "adm-O365AccountLocation";
		public const string AdmO365AccountLicenses = "adm-O365AccountLicenses";
		public const string AdmO365AccountBlocked = "adm-O365AccountBlocked";
		public const string AdmO365AccountInitialPassword = "adm-O365AccountInitialPassword";
		public const string AdmO365AccountLastDirSyncTime = "adm-O365AccountLastDirSyncTime";
		public const string AdmO365TenantSourceAnchor = "adm-O365TenantSourceAnchor";
		public const string AdmPreCreateAzureSyncedObjects = "adm-PreCreateAzureSyncedObjects";
		public const string AdmConditionType = "adm-ConditionType";
		public const string AdmO365ServiceStateRequirements = "adm-O365ServiceStateRequirements";
		public const string AdmO365LicenseStateRequirements = "adm-O365LicenseStateRequirements";
		public const string AdmFormatAsHtml = "adm-FormatAsHtml";
		public const string AdmGroupDNTemplate = "adm-GroupDNTemplate";
		public const string AdmContainerDNTemplate = "adm-ContainerDNTemplate";
		public const string AdmUserDNTemplate = "adm-UserDNTemplate";
		/// <summary>
		/// msDS-UserPasswordExpiryTimeComputed is constructed and given in the same 64-bit interval
		/// form as pwdLastSet, and it is listed in TimestampAttributes. The maximum 64-bit value
		/// means the password never expires and 0 means it must be changed, so test these before
		/// converting to a date.
		/// </summary>
		public const string MsdsUserPasswordExpiryTimeComputed = "msDS-UserPasswordExpiryTimeComputed";
		public const string MsMcsAdmPwdExpirationTime = "ms-Mcs-AdmPwdExpirationTime";
		public const string AdmObjectID = "adm-ObjectID";
		public const string AdmObjectSid = "adm-ObjectSid";
		public const string AdmReportScopeItems = "adm-ReportScopeItems";
		public const string AdmReportParameters = "adm-ReportParameters";
		public const string AdmReportColumns = "adm-ReportColumns";
		public const string AdmReportCustomColumns = "adm-ReportCustomColumns";
		public const string AdmReportChartType = "adm-ReportChartType";
		public const string AdmReportChart = "adm-ReportChart";
		public const string AdmReportGeneratorType = "adm-ReportGeneratorType";
		public const string AdmReportGenerator = "adm-ReportGenerator";
		public const string AdmReportRelatedReports = "adm-ReportRelatedReports";		
		public const string AdmBaseReportID = "adm-BaseReportID";
		public const string AdmProxyReportComponents = "adm-ProxyReportComponents";
		public const string AdmLastKnownReportCategoriesGuid = "adm-LastKnownReportCategoriesGuid";
		public const string AdmReportConfigurationId = "adm-ReportConfigurationId";
		public const string AdmSerializedXmlData = "adm-SerializedXmlData";
		/// <summary>
		/// Several constant names differ from their values in case or wording. AdmWebUITypeId holds
		/// adm-WebUITypeID, AdmDnBeforeDeletion holds adm-DNBeforeDeletion, AdmCleanupOnShutdown
		/// holds adm-CleanUpOnShutdown and AdmAttrNames holds adm-AttributeNames.
		/// </summary>
		public const string AdmWebUITypeId = "adm-WebUITypeID";
		public const string AdmWebUISignInAutoLogon = "adm-WebUISignInAutoLogon";
		public const string AdmWebUISignInSamlSettings = "adm-WebUISignInSamlSettings";
		public const string AdmWebUISignInBruteForceProtection = "adm-WebUISignInBruteForceProtection";
		public const string AdmWebUIIdleSignOut = "adm-WebUIIdleSignOut";
		public const string AdmWebUISignInUsernameSettings = "adm-WebUISignInUsernameSettings";
		public const string AdmWebUISignInPageCustomization = "adm-WebUISignInPageCustomization";
		public const string AdmWebUISignInTargetWebUISelection = "adm-WebUISignInTargetWebUISelection";
		public const string AdmWebUIAccessControlForUsers = "adm-WebUIAccessControlForUsers";
		public const string AdmWebUIAccessControlForWebServers = "adm-WebUIAccessControlForWebServers";
		public const string AdmWebUIHelpSupportLink = "adm-WebUIHelpSupportLink";
		public const string AdmWebUIPageFooter = "adm-WebUIPageFooter";
		public const string AdmWebUIDesignLogo = "adm-WebUIDesignLogo";
		public const string AdmWebUIDesignFavicon = "adm-WebUIDesignFavicon";
		public const string AdmWebUIDesignColors = "adm-WebUIDesignColors";
		public const string AdmWebUIPasswordSelfService = "adm-WebUIPasswordSelfService";
		public const string AdmWebUIComponents = "adm-WebUIComponents";
		public const string AdmWebUIBrowsingUserImages = "adm-WebUIBrowsingUserImages";
		public const string AdmWebUIBrowsingAccountPasswordStatus = "adm-WebUIBrowsingAccountPasswordStatus";
		public const string AdmWebUIBrowsingColumns = "adm-WebUIBrowsingColumns";
		public const string AdmWebUIBrowsingNavigation = "adm-WebUIBrowsingNavigation";
		public const string AdmWebUIBrowsingFilterOptions = "adm-WebUIBrowsingFilterOptions";
		public const string AdmWebUIHomepageHeader = "adm-WebUIHomepageHeader";
		public const string AdmWebUIHomepageContent = "adm-WebUIHomepageContent";
		public const string AdmWebUIHomepageCards = "adm-WebUIHomepageCards";
		public const string AdmWebUIHomepageCharts = "adm-WebUIHomepageCharts";
		public const string AdmWebUIActions = "adm-WebUIActions";
		public const string AdmWebUIReportsEnabled = "adm-WebUIReportsEnabled";
		public const string AdmWebUIReportsSettings = "adm-WebUIReportsSettings";
		public const string AdmWebUISearchEnabled = "adm-WebUISearchEnabled";
		public const string AdmWebUISearchSettings = "adm-WebUISearchSettings";
		public const string AdmWebUIHomepageEnabled = "adm-WebUIHomepageEnabled";
		public const string AdmWebUISignInUseCommonSettingsEnabled = "adm-WebUISignInUseCommonSettingsEnabled";
		public const string AdmWebUIManagementFormsViews = "adm-WebUIManagementFormsViews";
		public const string AdmWebUIManagementOperations = "adm-WebUIManagementOperations";
		public const string AdmWebUIManagementExecutionLog = "adm-WebUIManagementExecutionLog";
		public const string AdmWebUITranslations = "adm-WebUITranslations";
		public const string AdmWebUIAdvancedParameters = "adm-WebUIAdvancedParameters";
		public const string AdmWebUIMouseoverPopupSettings = "adm-WebUIMouseoverPopupSettings";
		public const string AdmWebUIQuickSelectFilterSettings = "adm-WebUIQuickSelectFilterSettings";
		public const string AdmWebUIDesignThemeSettings = "adm-WebUIDesignThemeSettings";
		public const string AdmColor = "adm-Color";
		public const string AdmReportOverviewMainReports = "adm-ReportOverviewMainReports";
		public const string AdmReportOverviewSidebarReports = "adm-ReportOverviewSidebarReports";
		public const string AdmReportOverviewRelatedReports = "adm-ReportOverviewRelatedReports";
		public const string AdmScheduledReports = "adm-ScheduledReports";
		public const string AdmScheduledReportData = "adm-ScheduledReportData";
		public const string AdmAllowForSelfScheduling = "adm-AllowForSelfScheduling";
		public const string AdmDocumentHeaderImageEnabled = "adm-DocumentHeaderImageEnabled";
		public const string AdmDocumentHeaderImage = "adm-DocumentHeaderImage";
		public const string AdmDocumentHeaderImageAlignment = "adm-DocumentHeaderImageAlignment";
		public const string AdmDocumentFontName = "adm-DocumentFontName";
		public const string AdmDocumentTitleColor = "adm-DocumentTitleColor";		
		public const string AdmDocumentFooterText = "adm-DocumentFooterText";		
		public const string AdmReportFile = "adm-ReportFile";
		public const string AdmReportTitle = "adm-ReportTitle";		
		public const string AdmReportGenerationEffectiveRoles = "adm-ReportGenerationEffectiveRoles";
		public const string AdmRestoreChildObjects = "adm-RestoreChildObjects";		
		public const string AdmDnBeforeDeletion = "adm-DNBeforeDeletion";
		public const string AdmIsUnscheduleReportAction = "adm-IsUnscheduleReportAction";		
		public const string AdmColumnSettings = "adm-ColumnSettings";
		public const string AdmElseIfConditionedActions = "adm-ElseIfConditionedActions";
		public const string AdmElseActions = "adm-ElseActions";
		public const string AdmCustomCommandParameters = "adm-CustomCommandParameters";
		public const string AdmCustomCommandArguments = "adm-CustomCommandArguments";
		public const string AdmHolderId = "adm-HolderId";
		public const string AdmParameterId = "adm-ParameterId";
		public const string AdmParameterValue = "adm-ParameterValue";
		public const string AdmParameterValueMask = "adm-ParameterValueMask";
		public const string AdmConfiguratorSettings = "adm-ConfiguratorSettings";
		public const string AdmCancelMeetingsStartTime = "adm-CancelMeetingsStartTime";
		public const string AdmCancelMeetingsEndTime = "adm-CancelMeetingsEndTime";
		public const string AdmConvertMailboxType = "adm-ConvertMailboxType";
		public const string AdmLocation = "adm-Location";
		/// <summary>
		/// MailboxName through NeedBuildUniqueNames have no Adm prefix in their C# names, although
		/// their values still start with adm-.
		/// </summary>
		public const string MailboxName = "adm-MailboxName";
		public const string MailboxDomain = "adm-MailboxDomain";
		public const string MailboxUserLogonName = "adm-MailboxUserLogonName";
		public const string MailboxOrganizationalUnitIdentifier = "adm-MailboxOrganizationalUnitIdentifier";
		public const string MailboxAddressBookPolicyIdentifier = "adm-MailboxAddressBookPolicyIdentifier";
		public const string NeedBuildUniqueNames = "adm-NeedBuildUniqueNames";
		public const string AdmObjectIdentifier = "adm-ObjectIdentifier";
		/// <summary>
		/// References to AdmExpiredSamlSessionKeys draw an Obsolete warning with the message shown.
		/// The attribute's error flag is not set, so code that uses the constant still builds.
		/// </summary>
		[Obsolete("New mechanism of auth ticket invalidations should be used.")]
		public const string AdmExpiredSamlSessionKeys = "adm-ExpiredSamlSessionKeys";
		public const string AdmTotpEnrollmentInfo = "adm-TotpEnrollmentInfo";
		public const string AdmTotpVerificationEnabled = "adm-TotpVerificationEnabled";
		public const string AdmTotpApplication = "adm-TotpApplication";
		/// <summary>
		/// adm-AuthenticatorApp and adm-LastAuthenticatorAppActivationDate are in both the
		/// calculated set and the after-deletion list, and the date is also in TimestampAttributes.
		/// </summary>
		public const string AdmAuthenticatorApp = "adm-AuthenticatorApp";
		public const string AdmLastAuthenticatorAppActivationDate = "adm-LastAuthenticatorAppActivationDate";
		public const string AdmApprovalRequestData = "adm-ApprovalRequestData";
		public const string AdmApproveDenyRequestLinksGenerationEnabled = "adm-ApproveDenyRequestLinksGenerationEnabled";
		public const string AdmActionToApprove = "adm-ActionToApprove";
		public const string AdmApprovalRequestProcessingTime = "adm-ApprovalRequestProcessingTime";
		/// <summary>
		/// adm-GroupMembershipType, RulesXml, UpdateScheduleXml, LastUpdateDate and
		/// LastUpdateDuration are in the after-deletion list but not the calculated set.
		/// UpdateScheduleDescription and UpdateRecurrenceType are in the calculated set only.
		/// LastUpdateDate is also a timestamp, while UpdateNow and CorruptionFlag are in no
		/// collection.
		/// </summary>
		public const string AdmGroupMembershipType = "adm-GroupMembershipType";
		public const string AdmGroupMembershipRulesXml = "adm-GroupMembershipRulesXml";
		public const string AdmGroupMembershipUpdateScheduleXml = "adm-GroupMembershipUpdateScheduleXml";
		public const string AdmGroupMembershipLastUpdateDate = "adm-GroupMembershipLastUpdateDate";
		public const string AdmGroupMembershipLastUpdateDuration = "adm-GroupMembershipLastUpdateDuration";
		public const string AdmGroupMembershipUpdateNow = "adm-GroupMembershipUpdateNow";
		public const string AdmGroupCorruptionFlag = "adm-GroupCorruptionFlag";
		public const string AdmGroupMembershipUpdateScheduleDescription = "adm-GroupMembershipUpdateScheduleDescription";
		public const string AdmGroupMembershipUpdateRecurrenceType = "adm-GroupMembershipUpdateRecurrenceType";
		/// <summary>
		/// The adm-Member... names are in none of the collections. The adm-ManagedBy... names right
		/// after them are in both the calculated set and the after-deletion list.
		/// </summary>
		public const string AdmMemberEmail = "adm-MemberEmail";
		public const string AdmMemberFullName = "adm-MemberFullName";
		public const string AdmMemberFirstName = "adm-MemberFirstName";
		public const string AdmMemberLastName = "adm-MemberLastName";
		public const string AdmMemberDisplayName = "adm-MemberDisplayName";
		public const string AdmMemberMobile = "adm-MemberMobile";
		public const string AdmMemberPhone = "adm-MemberPhone";
		public const string AdmMemberUserName = "adm-MemberUserName";
		public const string AdmMemberObjectType = "adm-MemberObjectType";
		public const string AdmManagedByEmail = "adm-ManagedByEmail";
		public const string AdmManagedByFirstName = "adm-ManagedByFirstName";
		public const string AdmManagedByFullName = "adm-ManagedByFullName";
		public const string AdmManagedByLastName = "adm-ManagedByLastName";
		public const string AdmManagedByDisplayName = "adm-ManagedByDisplayName";
		public const string AdmManagedByMobile = "adm-ManagedByMobile";
		public const string AdmManagedByPhone = "adm-ManagedByPhone";
		public const string AdmManagedByUserName = "adm-ManagedByUserName";
		public const string AdmManagedByParentDN = "adm-ManagedByParentDN";
		public const string AdmGroupUpdatingInfo = "adm-GroupUpdatingInfo";
		public const string AdmLicenseInfo = "adm-LicenseInfo";
		public const string AdmLastUpdateDate = "adm-LastUpdateDate";
		public const string AdmPublicKey = "adm-PublicKey";
		public const string AdmValueId = "adm-ValueId";
		public const string AdmEncryptedValue = "adm-EncryptedValue";
		public const string AdmEncryptedValuePrior = "adm-EncryptedValuePrior";
		public const string AdmEncryptedValueNew = "adm-EncryptedValueNew";
		public const string AdmEncryptionKeyId = "adm-EncryptionKeyId";
		public const string AdmAdaxesServiceVersion = "adm-AdaxesServiceVersion";
		public const string AdmWhenPublished = "adm-WhenPublished";
		public const string AdmDomainTenantId = "adm-DomainTenantId";
		public const string AdmDomainSyncedObjectManagement = "adm-DomainSyncedObjectManagement";
		public const string AdmDirectoryType = "adm-DirectoryType";
		public const string AdmGuest = "adm-Guest";
		public const string AdmDomainNationalCloud = "adm-DomainNationalCloud";		
		public const string AdmSyncDataIntervalSec = "adm-SyncDataIntervalSec";
		public const string AdmSyncDataOwner = "adm-SyncDataOwner";
		public const string AdmSyncDataOwnerPermanent = "adm-SyncDataOwnerPermanent";
		public const string AdmDefaultLocations = "adm-DefaultLocations";
		public const string AdmSourceAnchors = "adm-SourceAnchors";
		public const string AdmProcessedApprovalRetentionPeriod = "adm-ProcessedApprovalRetentionPeriod";
		public const string AdmPendingApprovalRetentionPeriod = "adm-PendingApprovalRetentionPeriod";
		public const string AdmCleanupOnShutdown = "adm-CleanUpOnShutdown";
		public const string AdmRecycleBinEnabled = "adm-RecycleBinEnabled";
		public const string AdmResetSecureStorage = "adm-ResetSecureStorage";
		public const string AdmRequestAuthorization = "adm-RequestAuthorization";
		public const string AdmBackupCredentials = "adm-BackupCredentials";
		public const string AdmAdaxesServiceStatus = "adm-AdaxesServiceStatus";
		public const string AdmAuthTicketAccountSid = "adm-AuthTicketAccountSid";
		public const string AdmWhenCanBeDeleted = "adm-WhenCanBeDeleted";
		public const string AdmAuthTicketId = "adm-AuthTicketId";
		public const string AdmCreationDateTime = "adm-CreationDateTime";
		public const string AdmExpirationDateTime = "adm-ExpirationDateTime";
		public const string AdmLastActivityDateTime = "adm-LastActivityDateTime";
		public const string AdmTokenHash = "adm-TokenHash";
		public const string AdmAccountSid = "adm-AccountSid";

		/// <summary>
		/// These ten, declared apart from 1 to 10, still belong to AdaxesCustomAttributes, which
		/// lists them directly after MultiValue10. Declaring a new custom attribute constant does
		/// not add it to that array; it has to be listed there as well.
		/// </summary>
		public const string AdmCustomAttributeTextMultiValue11 = "adm-CustomAttributeTextMultiValue11";
		public const string AdmCustomAttributeTextMultiValue12 = "adm-CustomAttributeTextMultiValue12";
		public const string AdmCustomAttributeTextMultiValue13 = "adm-CustomAttributeTextMultiValue13";
		public const string AdmCustomAttributeTextMultiValue14 = "adm-CustomAttributeTextMultiValue14";
		public const string AdmCustomAttributeTextMultiValue15 = "adm-CustomAttributeTextMultiValue15";
		public const string AdmCustomAttributeTextMultiValue16 = "adm-CustomAttributeTextMultiValue16";
		public const string AdmCustomAttributeTextMultiValue17 = "adm-CustomAttributeTextMultiValue17";
		public const string AdmCustomAttributeTextMultiValue18 = "adm-CustomAttributeTextMultiValue18";
		public const string AdmCustomAttributeTextMultiValue19 = "adm-CustomAttributeTextMultiValue19";
		public const string AdmCustomAttributeTextMultiValue20 = "adm-CustomAttributeTextMultiValue20";
		public const string AdmBuiltinContainerGuid = "adm-BuiltinContainerGuid";
		public const string AdmNotifiedApproversGuid = "adm-NotifiedApproversGuid";		
		public const string AdmSyncRootLastChangeOwnerTime = "adm-SyncRootLastChangeOwnerTime";		
		public const string AdmPositionOnLoginScreen = "adm-PositionOnLoginScreen";		
		public const string AdmWrappingCredProviderId = "adm-WrappingCredProviderId";		
		public const string AdmWrappingCredProviderEnabled = "adm-WrappingCredProviderEnabled";		
		public const string AdmWrappingCredProviderDisplayName = "adm-WrappingCredProviderDisplayName";		
		public const string AdmPostponedOperationStartTime = "adm-PostponedOperationStartTime";		
		public const string AdmPostponedOperationObjectGuid = "adm-PostponedOperationObjectGuid";
		public const string AdmPostponedOperationNotAfter = "adm-PostponedOperationNotAfter";		
		public const string AdmUsernameDomainSelectionOptions = "adm-UsernameDomainSelectionOptions";		
		public const string AdmCultureName = "adm-CultureName";
		/// <summary>
		/// adm-ManagedByList is in the after-deletion list but not the calculated set.
		/// adm-ManagedByListGuids is only in BackendDNAttributes.
		/// </summary>
		public const string AdmManagedByList = "adm-ManagedByList";
		public const string AdmManagedByListGuids = "adm-ManagedByListGuids";
		public const string AdmOwners = "adm-Owners";
		public const string AdmDataChunks = "adm-DataChunks";
		public const string AdmSyncPendingProperties = "adm-SyncPendingProperties";
		public const string AdmResetM365Mfa = "adm-ResetM365Mfa";
		public const string AdmAdaxesTotpApps = "adm-AdaxesTotpApps";
		public const string AdmResetAdaxesTotpApps = "adm-ResetAdaxesTotpApps";

		public const string AdmInitiatorDisplayName = "adm-InitiatorDisplayName";
		public const string AdmInitiatorPhone = "adm-InitiatorPhone";
		public const string AdmAzureManagedBy = "adm-AzureManagedBy";
		public const string AdmAzureManagedObjects = "adm-AzureManagedObjects";

		/// <summary>
		/// The C# name AliasUsername holds the bare word username, with no prefix; it is in none of
		/// the collections.
		/// </summary>
		public const string AliasUsername = "username";

		public const string AdsPath = "adspath";

		// Additional properties
		public const string DirSync = "fc8cb04d-311d-406c-8cb9-1ae8b843b418";
		/// <summary>
		/// DirSync and Vlv hold GUID-shaped strings instead of attribute names, and the two values
		/// differ only in their last character. A slip in either value would make one read as the
		/// other. Neither is in any collection.
		/// </summary>
		public const string Vlv = "fc8cb04d-311d-406c-8cb9-1ae8b843b419";

		/// <summary>
		/// AdaxesCustomAttributes holds 190 names grouped by type: 50 text, 20 text multi-value, 5
		/// integer, 15 timestamp, 25 date, 40 boolean, 15 binary, 15 object and 5 object
		/// multi-value. It has no comparer, so Array.IndexOf or Contains is ordinal and
		/// case-sensitive and scans up to 190 entries. Static fields are initialized once, in
		/// textual order, but every element here is a const, so no field depends on another.
		/// </summary>
		public static readonly string[] AdaxesCustomAttributes = new string[] {
			AdmCustomAttributeText1, AdmCustomAttributeText2, AdmCustomAttributeText3,
			AdmCustomAttributeText4, AdmCustomAttributeText5, AdmCustomAttributeText6,
			AdmCustomAttributeText7, AdmCustomAttributeText8, AdmCustomAttributeText9,
			AdmCustomAttributeText10, AdmCustomAttributeText11, AdmCustomAttributeText12,
			AdmCustomAttributeText13, AdmCustomAttributeText14, AdmCustomAttributeText15,
			AdmCustomAttributeText16, AdmCustomAttributeText17, AdmCustomAttributeText18,
			AdmCustomAttributeText19, AdmCustomAttributeText20, AdmCustomAttributeText21,
			AdmCustomAttributeText22, AdmCustomAttributeText23, AdmCustomAttributeText24,
			AdmCustomAttributeText25, AdmCustomAttributeText26, AdmCustomAttributeText27,
			AdmCustomAttributeText28, AdmCustomAttributeText29, AdmCustomAttributeText30,
			AdmCustomAttributeText31, AdmCustomAttributeText32, AdmCustomAttributeText33,
			AdmCustomAttributeText34, AdmCustomAttributeText35, AdmCustomAttributeText36,
			AdmCustomAttributeText37, AdmCustomAttributeText38, AdmCustomAttributeText39,
			AdmCustomAttributeText40, AdmCustomAttributeText41, AdmCustomAttributeText42,
			AdmCustomAttributeText43, AdmCustomAttributeText44, AdmCustomAttributeText45,
			AdmCustomAttributeText46, AdmCustomAttributeText47, AdmCustomAttributeText48,
			AdmCustomAttributeText49, AdmCustomAttributeText50,
			AdmCustomAttributeTextMultiValue1, AdmCustomAttributeTextMultiValue2,
			AdmCustomAttributeTextMultiValue3, AdmCustomAttributeTextMultiValue4,
			AdmCustomAttributeTextMultiValue5, AdmCustomAttributeTextMultiValue6,
			AdmCustomAttributeTextMultiValue7, AdmCustomAttributeTextMultiValue8,
			AdmCustomAttributeTextMultiValue9, AdmCustomAttributeTextMultiValue10,
			AdmCustomAttributeTextMultiValue11, AdmCustomAttributeTextMultiValue12,
			AdmCustomAttributeTextMultiValue13, AdmCustomAttributeTextMultiValue14,
			AdmCustomAttributeTextMultiValue15, AdmCustomAttributeTextMultiValue16,
			AdmCustomAttributeTextMultiValue17, AdmCustomAttributeTextMultiValue18,
			AdmCustomAttributeTextMultiValue19, AdmCustomAttributeTextMultiValue20,
			AdmCustomAttributeInt1, AdmCustomAttributeInt2, AdmCustomAttributeInt3,
			AdmCustomAttributeInt4, AdmCustomAttributeInt5,
			AdmCustomAttributeTimestamp1, AdmCustomAttributeTimestamp2, AdmCustomAttributeTimestamp3,
			AdmCustomAttributeTimestamp4, AdmCustomAttributeTimestamp5, AdmCustomAttributeTimestamp6,
			AdmCustomAttributeTimestamp7, AdmCustomAttributeTimestamp8, AdmCustomAttributeTimestamp9,
			AdmCustomAttributeTimestamp10, AdmCustomAttributeTimestamp11, AdmCustomAttributeTimestamp12,
			AdmCustomAttributeTimestamp13, AdmCustomAttributeTimestamp14, AdmCustomAttributeTimestamp15,
			AdmCustomAttributeDate1, AdmCustomAttributeDate2, AdmCustomAttributeDate3,
			AdmCustomAttributeDate4, AdmCustomAttributeDate5, AdmCustomAttributeDate6,
			AdmCustomAttributeDate7, AdmCustomAttributeDate8, AdmCustomAttributeDate9,
			AdmCustomAttributeDate10, AdmCustomAttributeDate11, AdmCustomAttributeDate12,
			AdmCustomAttributeDate13, AdmCustomAttributeDate14, AdmCustomAttributeDate15,
			AdmCustomAttributeDate16, AdmCustomAttributeDate17, AdmCustomAttributeDate18,
			AdmCustomAttributeDate19, AdmCustomAttributeDate20, AdmCustomAttributeDate21,
			AdmCustomAttributeDate22, AdmCustomAttributeDate23, AdmCustomAttributeDate24,
			AdmCustomAttributeDate25,
			AdmCustomAttributeBoolean1, AdmCustomAttributeBoolean2, AdmCustomAttributeBoolean3,
			AdmCustomAttributeBoolean4, AdmCustomAttributeBoolean5, AdmCustomAttributeBoolean6,
			AdmCustomAttributeBoolean7, AdmCustomAttributeBoolean8, AdmCustomAttributeBoolean9,
			AdmCustomAttributeBoolean10, AdmCustomAttributeBoolean11, AdmCustomAttributeBoolean12,
			AdmCustomAttributeBoolean13, AdmCustomAttributeBoolean14, AdmCustomAttributeBoolean15,
			AdmCustomAttributeBoolean16, AdmCustomAttributeBoolean17, AdmCustomAttributeBoolean18,
			AdmCustomAttributeBoolean19, AdmCustomAttributeBoolean20, AdmCustomAttributeBoolean21,
			AdmCustomAttributeBoolean22, AdmCustomAttributeBoolean23, AdmCustomAttributeBoolean24,
			AdmCustomAttributeBoolean25, AdmCustomAttributeBoolean26, AdmCustomAttributeBoolean27,
			AdmCustomAttributeBoolean28, AdmCustomAttributeBoolean29, AdmCustomAttributeBoolean30,
			AdmCustomAttributeBoolean31, AdmCustomAttributeBoolean32, AdmCustomAttributeBoolean33,
			AdmCustomAttributeBoolean34, AdmCustomAttributeBoolean35, AdmCustomAttributeBoolean36,
			AdmCustomAttributeBoolean37, AdmCustomAttributeBoolean38, AdmCustomAttributeBoolean39,
			AdmCustomAttributeBoolean40,
			AdmCustomAttributeBinary1, AdmCustomAttributeBinary2, AdmCustomAttributeBinary3,
			AdmCustomAttributeBinary4, AdmCustomAttributeBinary5, AdmCustomAttributeBinary6,
			AdmCustomAttributeBinary7, AdmCustomAttributeBinary8, AdmCustomAttributeBinary9,
			AdmCustomAttributeBinary10, AdmCustomAttributeBinary11, AdmCustomAttributeBinary12,
			AdmCustomAttributeBinary13, AdmCustomAttributeBinary14, AdmCustomAttributeBinary15,
			AdmCustomAttributeObject1, AdmCustomAttributeObject2, AdmCustomAttributeObject3,
			AdmCustomAttributeObject4, AdmCustomAttributeObject5, AdmCustomAttributeObject6,
			AdmCustomAttributeObject7, AdmCustomAttributeObject8, AdmCustomAttributeObject9,
			AdmCustomAttributeObject10, AdmCustomAttributeObject11, AdmCustomAttributeObject12,
			AdmCustomAttributeObject13, AdmCustomAttributeObject14, AdmCustomAttributeObject15,
			AdmCustomAttributeObjectMultiValue1, AdmCustomAttributeObjectMultiValue2, AdmCustomAttributeObjectMultiValue3,
			AdmCustomAttributeObjectMultiValue4, AdmCustomAttributeObjectMultiValue5
		};

		// don't allow to modify calculated attributes
		internal static readonly HashSet<string> AdaxesCalculatedAttributes = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
		{
			AdmCanNotChangePassword,
			AdmAssignedRoleAssignments,
			AdmMembersGuid,
			AdmDirectMembersGuid,
			AdmMemberOfGuid,
			AdmDirectMemberOfGuid,
			AdmSubordinatesGuid,
			AdmDirectSubordinatesGuid,
			AdmManagerCanUpdateMembershipViaNativeTools,
			AdmManagedDomainStatus,
			AdmAncestorsGuid,

			AdmCurrentDateTime,
			AdmRandomInteger,
			AdmRandomString,

			AdmInitiatorDN,
			AdmInitiatorSid,
			AdmInitiatorGuid,
			AdmInitiatorUserName,
			AdmInitiatorParentDN,
			AdmInitiatorDomainDN,
			AdmInitiatorFirstName,
			AdmInitiatorLastName,
			AdmInitiatorFullName,
			AdmInitiatorEmail,
			AdmInitiatorMobile,
			AdmInitiatorDisplayName,
			AdmInitiatorPhone,
			AdmInitiatorManagerEmail,
			AdmInitiatorManagerFirstName,
			AdmInitiatorManagerLastName,
			AdmInitiatorManagerFullName,
			AdmInitiatorManagerUserName,
			AdmInitiatorManagerMobile,
			AdmInitiatorManagerPhone,
			AdmInitiatorManagerDN,
			AdmInitiatorManagerDisplayName,
			AdmInitiatorManagerParentDN,
			AdmInitiatorSecretaryDN,
			AdmInitiatorSecretaryEmail,
			AdmInitiatorSecretaryFirstName,
			AdmInitiatorSecretaryFullName,
			AdmInitiatorSecretaryLastName,
			AdmInitiatorSecretaryUserName,
			AdmInitiatorSecretaryDisplayName,
			AdmInitiatorSecretaryMobile,
			AdmInitiatorSecretaryPhone,
			AdmInitiatorSecretaryParentDN,
			AdmInitiatorAssistantDN,
			AdmInitiatorAssistantEmail,
			AdmInitiatorAssistantFirstName,
			AdmInitiatorAssistantFullName,
			AdmInitiatorAssistantLastName,
			AdmInitiatorAssistantUserName,
			AdmInitiatorAssistantDisplayName,
			AdmInitiatorAssistantMobile,
			AdmInitiatorAssistantPhone,
			AdmInitiatorAssistantParentDN,

			AdmParentName,
			AdmParentDisplayName,
			AdmParentDN,
			AdmDomainDN,
			AdmManagerEmail,
			AdmManagerFirstName,
			AdmManagerLastName,
			AdmManagerFullName,
			AdmManagerUserName,
			AdmManagerMobile,
			AdmManagerPhone,
			AdmManagerDisplayName,
			AdmManagerParentDN,
			AdmSecretaryEmail,
			AdmSecretaryFirstName,
			AdmSecretaryFullName,
			AdmSecretaryLastName,
			AdmSecretaryUserName,
			AdmSecretaryDisplayName,
			AdmSecretaryMobile,
			AdmSecretaryPhone,
			AdmSecretaryParentDN,
			AdmAssistantEmail,
			AdmAssistantFirstName,
			AdmAssistantFullName,
			AdmAssistantLastName,
			AdmAssistantUserName,
			AdmAssistantDisplayName,
			AdmAssistantMobile,
			AdmAssistantPhone,
			AdmAssistantParentDN,
			AdmWebInterfaceUrl,

			AdmEffectiveRoleAssignments,
			AdmEffectiveBusinessRules,
			AdmEffectivePropertyPatterns,
			AdmMemberOfBusinessUnits,
			AdmEffectiveScheduledTasks,

			AdmProtectedFromDeletion,
			AdmManagedObjectsGuid,
			AdmUserOrGroupThatCanJoinComputerToDomain,

			AdmPasswordExpires,
			AdmAccountExpiresDaysLeft,
			AdmPasswordExpiresDaysLeft,

			AdmInactivityDuration,
			AdmWhenMarkedInactive,

			AdmO365AccountLocation,
			AdmO365AccountLicenses,
			AdmO365AccountBlocked,
			AdmAssociatedO365Tenant,

			AdmBusinessUnitMembersGuid,
			AdmAuthenticatorApp,
			AdmLastAuthenticatorAppActivationDate,
			AdmGroupMembershipUpdateScheduleDescription,
			AdmGroupMembershipUpdateRecurrenceType,

			AdmManagedByEmail,
			AdmManagedByFirstName,
			AdmManagedByFullName,
			AdmManagedByLastName,
			AdmManagedByDisplayName,
			AdmManagedByMobile,
			AdmManagedByPhone,
			AdmManagedByUserName,
			AdmManagedByParentDN
		};

		// these attributes are set on logging
		internal static readonly string[] AdaxesCalculatedRequiredAfterDeletion = new string[]
		{
			AdmCanNotChangePassword,
			AdmCurrentDateTime,
			AdmRandomInteger,
			AdmRandomString,

			AdmInitiatorDN,
			AdmInitiatorSid,
			AdmInitiatorGuid,
			AdmInitiatorUserName,
			AdmInitiatorParentDN,
			AdmInitiatorDomainDN,
			AdmInitiatorFirstName,
			AdmInitiatorLastName,
			AdmInitiatorFullName,
			AdmInitiatorEmail,
			AdmInitiatorMobile,
			AdmInitiatorDisplayName,
			AdmInitiatorPhone,
			AdmInitiatorManagerEmail,
			AdmInitiatorManagerFirstName,
			AdmInitiatorManagerLastName,
			AdmInitiatorManagerFullName,
			AdmInitiatorManagerUserName,
			AdmInitiatorManagerMobile,
			AdmInitiatorManagerPhone,
			AdmInitiatorManagerDN,
			AdmInitiatorManagerDisplayName,
			AdmInitiatorManagerParentDN,
			AdmInitiatorSecretaryDN,
			AdmInitiatorSecretaryEmail,
			AdmInitiatorSecretaryFirstName,
			AdmInitiatorSecretaryFullName,
			AdmInitiatorSecretaryLastName,
			AdmInitiatorSecretaryUserName,
			AdmInitiatorSecretaryDisplayName,
			AdmInitiatorSecretaryMobile,
			AdmInitiatorSecretaryPhone,
			AdmInitiatorSecretaryParentDN,
			AdmInitiatorAssistantDN,
			AdmInitiatorAssistantEmail,
			AdmInitiatorAssistantFirstName,
			AdmInitiatorAssistantFullName,
			AdmInitiatorAssistantLastName,
			AdmInitiatorAssistantUserName,
			AdmInitiatorAssistantDisplayName,
			AdmInitiatorAssistantMobile,
			AdmInitiatorAssistantPhone,
			AdmInitiatorAssistantParentDN,

			AdmParentName,
			AdmParentDisplayName,
			AdmParentDN,
			AdmDomainDN,
			AdmManagerEmail,
			AdmManagerFirstName,
			AdmManagerLastName,
			AdmManagerFullName,
			AdmManagerUserName,
			AdmManagerMobile,
			AdmManagerPhone,
			AdmManagerDisplayName,
			AdmManagerParentDN,
			AdmSecretaryEmail,
			AdmSecretaryFirstName,
			AdmSecretaryFullName,
			AdmSecretaryLastName,
			AdmSecretaryUserName,
			AdmSecretaryDisplayName,
			AdmSecretaryMobile,
			AdmSecretaryPhone,
			AdmSecretaryParentDN,
			AdmAssistantEmail,
			AdmAssistantFirstName,
			AdmAssistantFullName,
			AdmAssistantLastName,
			AdmAssistantUserName,
			AdmAssistantDisplayName,
			AdmAssistantMobile,
			AdmAssistantPhone,
			AdmAssistantParentDN,
			AdmWebInterfaceUrl,

			AdmAuthenticatorApp,
			AdmLastAuthenticatorAppActivationDate,
			AdmGroupMembershipType,
			AdmGroupMembershipRulesXml,
			AdmGroupMembershipLastUpdateDate,
			AdmGroupMembershipLastUpdateDuration,
			AdmGroupMembershipUpdateScheduleXml,

			AdmManagedByEmail,
			AdmManagedByFirstName,
			AdmManagedByFullName,
			AdmManagedByLastName,
			AdmManagedByDisplayName,
			AdmManagedByMobile,
			AdmManagedByPhone,
			AdmManagedByUserName,
			AdmManagedByParentDN,
			AdmManagedByList,
		};

		/// <summary>
		/// TimestampAttributes mixes Active Directory 64-bit interval names such as accountExpires,
		/// pwdLastSet, lockoutTime and the LAPS expiry times with adm- names. Lookups ignore case,
		/// so Contains("PWDLASTSET") is true. whenCreated and whenChanged are absent. A collection
		/// initializer calls Add, which returns false on a duplicate instead of throwing, so a
		/// repeated entry in this or the other sets goes unnoticed.
		/// </summary>
		internal static readonly HashSet<string> TimestampAttributes = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
		{
			AccountExpires, BadPasswordTime, CreationTime, LastLogoff,
			LastLogon, LastLogonTimestamp, LastSetTime, PriorSetTime, PwdLastSet, LockoutTime,
			MsdsLastFailedInteractiveLogonTime, MsdsLastSuccessfulInteractiveLogonTime, MsdsUserPasswordExpiryTimeComputed,
			MsMcsAdmPwdExpirationTime, MsLapsPasswordExpirationTime,
			AdmCurrentDateTime, AdmPasswordExpires,
			AdmCustomAttributeTimestamp1, AdmCustomAttributeTimestamp2, AdmCustomAttributeTimestamp3,
			AdmCustomAttributeTimestamp4, AdmCustomAttributeTimestamp5, AdmCustomAttributeTimestamp6,
			AdmCustomAttributeTimestamp7, AdmCustomAttributeTimestamp8, AdmCustomAttributeTimestamp9,
			AdmCustomAttributeTimestamp10, AdmCustomAttributeTimestamp11, AdmCustomAttributeTimestamp12,
			AdmCustomAttributeTimestamp13, AdmCustomAttributeTimestamp14, AdmCustomAttributeTimestamp15,
			AdmApprovalRequestCreationTime, AdmApprovalRequestProcessingTime,
			AdmLastAuthenticatorAppActivationDate, AdmGroupMembershipLastUpdateDate,
			MsDsApproximateLastLogonTimeStamp
		};

		// these attributes requires DN value to encrypt
		internal static readonly HashSet<string> BackendDNAttributes = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
		{
			AdmManagedByListGuids,
			AdmCustomAttributeObject1, AdmCustomAttributeObject2, AdmCustomAttributeObject3,
			AdmCustomAttributeObject4, AdmCustomAttributeObject5, AdmCustomAttributeObject6,
			AdmCustomAttributeObject7, AdmCustomAttributeObject8, AdmCustomAttributeObject9,
			AdmCustomAttributeObject10, AdmCustomAttributeObject11, AdmCustomAttributeObject12,
			AdmCustomAttributeObject13, AdmCustomAttributeObject14, AdmCustomAttributeObject15,
			AdmCustomAttributeObjectMultiValue1, AdmCustomAttributeObjectMultiValue2,
			AdmCustomAttributeObjectMultiValue3, AdmCustomAttributeObjectMultiValue4,
			AdmCustomAttributeObjectMultiValue5,
		};

		// ignore these attributes because of issues with Azure DSync user permissions
		internal static readonly HashSet<string> AttributesToIgnore = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
		{
			Owner,
		};

		/// <summary>
		/// RangeNotSupportAttributes is created without a comparer, so unlike every other set here
		/// it matches case-sensitively. Contains("objectClass") is true, but
		/// Contains("objectclass") and Contains("tokengroups") are false. Callers must pass the
		/// exact casing of the constants.
		/// </summary>
		internal static readonly HashSet<string> RangeNotSupportAttributes = new HashSet<string>()
		{
			ObjectClass, TokenGroupsGlobalAndUniversal, TokenGroups, TokenGroupsNoGCAcceptable
		};
	}
}
