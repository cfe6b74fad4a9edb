/*
 * Builds LDAP filter strings from search criteria for on-premises directory domains, on top of
 * Criteria2LdapFilterConverterBase. Object type terms come from a case-insensitive table of
 * hand-written filters, or else from a plain objectCategory or objectClass test. Property terms
 * are sent to the builders that CreateSimpleItemFilterBuilderProvider registers, most of them
 * nested classes of this converter. Many builders search the directory while the filter is being
 * built, through OnPremiseConvertCriteriaContext, a synced cloud domain or the global catalog, and
 * turn the results into objectGuid lists or into constant match-all or match-none filters. DN
 * values pass through ConvertDNValue or a per-builder converter before they are matched.
 */
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Directory.Configuration;
using Daldalio.Adaxes.Directory.Connectors.Azure;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Directory.Schema;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Text;

namespace Daldalio.Adaxes.Directory.Connectors.OnPremise.Search
{
/// <summary>
/// The converter keeps no per-search state of its own. Everything that changes between searches
/// comes in through the ConvertCriteriaContext argument, and a new set of nested builders is made
/// each time CreateSimpleItemFilterBuilderProvider runs.
/// </summary>
internal class OnPremiseCriteria2LdapFilterConverter : Criteria2LdapFilterConverterBase
{
    /// <summary>
    /// Static fields are initialized in textual order, so customObjectTypeFilters is still null
    /// while this instance is being constructed. Keep that in mind if construction ever has to read
    /// the table.
    /// </summary>
    private static readonly OnPremiseCriteria2LdapFilterConverter instance = new OnPremiseCriteria2LdapFilterConverter();
    /// <summary>
    /// The table is filled once by the static initializer and only read afterwards, by
    /// AddObjectTypeFilterCore. Every conversion shares the same dictionary.
    /// </summary>
    private static readonly Dictionary<string, ObjectTypeCustomFilters> customObjectTypeFilters = CreateCustomObjectTypeFilters();

    /// <summary>
    /// Callers use this shared converter instead of creating their own, because the class holds
    /// nothing specific to one search.
    /// </summary>
    public static OnPremiseCriteria2LdapFilterConverter Instance
    {
      [DebuggerStepThrough]
      get
      {
        return OnPremiseCriteria2LdapFilterConverter.instance;
      }
    }

    /// <summary>
    /// This is an immutable record for one object type: the filter for live objects, the filter
    /// used when the context searches tombstones, and whether the entry may be used when
    /// context.DirectoryType is None.
    /// </summary>
    private class ObjectTypeCustomFilters
    {
      private readonly string filter;
      private readonly string tombstoneFilter;
      /// <summary>
      /// When this is false, AddObjectTypeFilterCore ignores the entry for DirectoryType.None and
      /// builds the generic objectCategory or objectClass filter instead.
      /// </summary>
      private readonly bool supportedForBackend;

      public ObjectTypeCustomFilters(string filter, string tombstoneFilter, bool supportedForBackend)
      {
        this.filter = filter;
        this.tombstoneFilter = tombstoneFilter;
        this.supportedForBackend = supportedForBackend;
      }

      public string Filter
      {
        [DebuggerStepThrough]
        get
        {
          return this.filter;
        }
      }

      public string TombstoneFilter
      {
        [DebuggerStepThrough]
        get
        {
          return this.tombstoneFilter;
        }
      }

      public bool SupportedForBackend
      {
        [DebuggerStepThrough]
        get
        {
          return this.supportedForBackend;
        }
      }
    }

    /// <summary>
    /// Object types with hand-written filters. Keys compare case-insensitively. Tombstone variants
    /// use objectClass, because deleted objects keep objectClass but not the other attributes used
    /// here. Only adm-User is used for the Backend directory type.
    /// </summary>
    private static Dictionary<string, ObjectTypeCustomFilters> CreateCustomObjectTypeFilters()
    {
      // With the ordinal ignore-case comparer, keys that differ only in case collide.
      // Dictionary.Add throws on such a duplicate, and because this runs in the static
      // initializer, that would make the whole class fail to initialize.
      Dictionary<string, ObjectTypeCustomFilters> customFilters = new Dictionary<string, ObjectTypeCustomFilters>(StringComparer.OrdinalIgnoreCase);
      // Users whose msExchRecipientTypeDetails has any of the listed bits set are excluded, so
      // they can be listed under the mailbox types instead. 1.2.840.113556.1.4.804 is the
      // bitwise-OR matching rule.
      ObjectTypeCustomFilters userCustomFilters = new ObjectTypeCustomFilters("(&(sAMAccountType=805306368)(|(!(msExchRecipientTypeDetails=*))(!(msExchRecipientTypeDetails:1.2.840.113556.1.4.804:=7241860145202))))", "(&(objectClass=user)(!(objectClass=computer))(|(!(msExchRecipientTypeDetails=*))(!(msExchRecipientTypeDetails:1.2.840.113556.1.4.804:=7241860145202))))", false);
      // The user entry is not marked for the backend, so a backend search for "user" falls back to
      // the generic objectCategory filter.
      customFilters.Add("user", userCustomFilters);
      // This is the user filter with an extra objectClass=inetOrgPerson term. The tombstone
      // variant leaves out the user and computer objectClass checks and keeps only the
      // inetOrgPerson class and the recipient-type exclusion.
      ObjectTypeCustomFilters inetOrgPersonCustomFilters = new ObjectTypeCustomFilters("(&(sAMAccountType=805306368)(objectClass=inetOrgPerson)(|(!(msExchRecipientTypeDetails=*))(!(msExchRecipientTypeDetails:1.2.840.113556.1.4.804:=7241860145202))))", "(&(objectClass=inetOrgPerson)(|(!(msExchRecipientTypeDetails=*))(!(msExchRecipientTypeDetails:1.2.840.113556.1.4.804:=7241860145202))))", false);
      customFilters.Add("inetOrgPerson", inetOrgPersonCustomFilters);
      // Volumes are matched by objectClass for both live objects and tombstones, so both strings
      // are the same.
      customFilters.Add("volume", new ObjectTypeCustomFilters("(objectClass=volume)", "(objectClass=volume)", false));
      // Live contacts must match both objectCategory and objectClass. Tombstoned contacts need
      // only objectClass.
      customFilters.Add("contact", new ObjectTypeCustomFilters("(&(objectCategory=contact)(objectClass=contact))", "(objectClass=contact)", false));
      // Each mailbox type passes its own bit mask to CreateMailboxFilter, which embeds the mask
      // unchanged in a bitwise-OR match. A type therefore matches when any bit of its mask is set.
      customFilters.Add("adm-EquipmentMailbox", CreateMailboxFilter(17179869216L));
      customFilters.Add("adm-RoomMailbox", CreateMailboxFilter(2207613190160L));
      customFilters.Add("adm-LinkedMailbox", CreateMailboxFilter(2L));
      customFilters.Add("adm-PublicFolderMailbox", CreateMailboxFilter(68719476736L));
      customFilters.Add("adm-SystemMailbox", CreateMailboxFilter(4948347609088L));
      // Both terms come from FilterBuilder.Create, and the combined string serves as both the live
      // filter and the tombstone filter.
      string admUserFilter = "(&" + FilterBuilder.Create("objectCategory", "adm-ExtendingObject") + FilterBuilder.Create("objectClass", "adm-User") + ")";
      customFilters.Add("adm-User", new ObjectTypeCustomFilters(admUserFilter, admUserFilter, true));
      return customFilters;
    }

    /// <summary>
    /// This matches accounts that have any bit of mailboxTypes set in msExchRecipientTypeDetails.
    /// </summary>
    private static ObjectTypeCustomFilters CreateMailboxFilter(long mailboxTypes) {
      // String concatenation writes the long as plain decimal digits. For example,
      // CreateMailboxFilter(2L) yields
      // "(&(sAMAccountType=805306368)(msExchRecipientTypeDetails=*)(msExchRecipientTypeDetails:1.2.840.113556.1.4.804:=2))".
      string mailboxFilter = "(&(sAMAccountType=805306368)(msExchRecipientTypeDetails=*)(msExchRecipientTypeDetails:1.2.840.113556.1.4.804:=" + mailboxTypes + "))";
      // The tombstone form keeps the presence test and the bit test but drops the sAMAccountType
      // term.
      string mailboxTombstoneFilter = "(&(msExchRecipientTypeDetails=*)(msExchRecipientTypeDetails:1.2.840.113556.1.4.804:=" + mailboxTypes + "))";
      // Mailbox entries are never used for DirectoryType.None. Backend searches for these types
      // use the generic type filter.
      return new ObjectTypeCustomFilters(mailboxFilter, mailboxTombstoneFilter, false);
    }

    /// <summary>
    /// A DN in a cloud domain that hides synced objects from the current domain is replaced by the
    /// DN of the on-premises source object. In every other case, including a null domain or a
    /// missing source, the DN is returned unchanged.
    /// </summary>
    private static string ConvertDNValue(string dn, ConvertCriteriaContext context)
    {
      // The cast comes before any check, so the method throws InvalidCastException when given any
      // other context type, even for DNs it would return unchanged.
      OnPremiseConvertCriteriaContext onPremiseContext = (OnPremiseConvertCriteriaContext) context;
      // A DN whose domain cannot be resolved gives null here, and the next line returns that DN as
      // it is.
      ManagedDomain valueDomain = context.GetObjectDomain(dn);
      if (valueDomain == null || valueDomain.DirectoryType == DirectoryType.OnPremise)
        return dn;
      // Any domain that is not on-premises is assumed to be an AzureADManagedDomain. A domain of
      // some other type would make this cast throw.
      AzureADManagedDomain azureADDomain = (AzureADManagedDomain) valueDomain;
      // The check on the hide list comes before the current domain is looked up, so cloud domains
      // that hide nothing skip that lookup.
      if (azureADDomain.DomainsToHideSyncedObjectsFrom.Count == 0)
        return dn;
      ManagedDomain currentDomain = context.GetCurrentDomain();
      if (currentDomain == null)
        return dn;
      // The current domain is matched by name against the cloud domain's hide list. The collection
      // decides how names are compared.
      if (!azureADDomain.DomainsToHideSyncedObjectsFrom.Contains(currentDomain.Name))
        return dn;
      // The ?? keeps the cloud DN when no on-premises source DN is known.
      return onPremiseContext.GetOnPremiseSyncSourceDN(dn) ?? dn;
    }

    protected override void AddAdvancedItemFilter(AdvancedCriteriaItem item, ConvertCriteriaContext context, StringBuilder result) {
      // An empty advanced filter matches no object, rather than being treated as a missing filter.
      if (string.IsNullOrEmpty(item.LdapFilter))
      {
        // Throughout this file "(!(objectClass=*))" serves as the match-nothing filter and
        // "(objectClass=*)" as the match-all filter.
        result.Append("(!(objectClass=*))");
        return;
      }
      // ArtificialMailboxHelper.UpdateLdapFilter rewrites the caller's filter for the tombstone
      // flag, and the result is appended as it is. Nothing here wraps or checks it, so the
      // caller's filter must already be a complete, well-formed LDAP filter.
      string transformedFilter = ArtificialMailboxHelper.UpdateLdapFilter(item.LdapFilter, context.SearchInTombstone);
      result.Append(transformedFilter);
    }

    protected override void AddObjectTypeFilter(string objectType, ConvertCriteriaContext context, StringBuilder result) {
      // The override only delegates. The logic sits in a static method so that nested builders
      // such as AzureADValueAwareBackLinkDNAttributeFilterBuilder can use the same table and
      // tombstone rules.
      AddObjectTypeFilterCore(objectType, context, result);
    }

    /// <summary>
    /// Worked cases: "user" with DirectoryType OnPremise appends the custom user filter. "group"
    /// has no entry and gives objectCategory=group, or objectClass=group when searching tombstones.
    /// "user" with DirectoryType None is not supported for the backend and falls through to
    /// objectCategory=user.
    /// </summary>
    private static void AddObjectTypeFilterCore(string objectType, ConvertCriteriaContext context, StringBuilder result) {
      // A custom filter not supported for Backend falls through to the generic objectClass or
      // objectCategory filter.
      if (customObjectTypeFilters.TryGetValue(objectType, out ObjectTypeCustomFilters filters))
        if (context.DirectoryType != DirectoryType.None || filters.SupportedForBackend)
        {
          // When an entry applies, the tombstone flag alone chooses between its two strings.
          result.Append(context.SearchInTombstone ? filters.TombstoneFilter : filters.Filter);
          return;
        }
      // Tombstones are matched by objectClass and live objects by objectCategory.
      if (context.SearchInTombstone) {
        result.Append(FilterBuilder.Create("objectClass", objectType));
        return;
      }
      result.Append(FilterBuilder.Create("objectCategory", objectType));
    }

    /// <summary>
    /// On-premises attribute names need no mapping, so criteria property names go into filters
    /// unchanged.
    /// </summary>
    protected override string ConvertPropertyName(string origName) {
      return origName;
    }

    protected override SimpleItemFilterBuilderProvider CreateSimpleItemFilterBuilderProvider()
    {
      // The base provider's builders come first. Everything registered below adds syntax-specific
      // and property-specific builders on top of them.
      SimpleItemFilterBuilderProvider bprovider = base.CreateSimpleItemFilterBuilderProvider();
      // DN values pass through ConvertDNValue, so that values in hidden cloud domains are replaced
      // by their on-premises source DN.
      bprovider.SyntaxSpecificBuilders.Add(SyntaxType.DN, (SimpleItemFilterBuilder)new OnPremiseDNAttributeFilterBuilder(attributeName: null, direct: true, propertyConverter: null, valueConverter: new Func<string, ConvertCriteriaContext, string>(ConvertDNValue)));
      // One LastLogonPropertyFilterBuilder instance serves both lastLogon and lastLogonTimestamp.
      // It stores nothing per property in the shown code, and the property name is passed to its
      // methods.
      LastLogonPropertyFilterBuilder lastLogonFilterBuilder = new LastLogonPropertyFilterBuilder();
      bprovider.PropertySpecificBuilders.Add("lastLogon", (SimpleItemFilterBuilder)lastLogonFilterBuilder);
      bprovider.PropertySpecificBuilders.Add("lastLogonTimestamp", (SimpleItemFilterBuilder)lastLogonFilterBuilder);
      bprovider.PropertySpecificBuilders.Add("objectGuid", (SimpleItemFilterBuilder)new ObjectGuidFilterBuilder());
      // Each virtual flag property maps one ADS_USER_FLAG_ENUM bit to a boolean through
      // UserAccountControlFilterBuilder. The entries differ only in the bit they test.
      bprovider.PropertySpecificBuilders.Add("adm-SearchAttrSmartCardRequired", (SimpleItemFilterBuilder)new UserAccountControlFilterBuilder(ADS_USER_FLAG_ENUM.ADS_UF_SMARTCARD_REQUIRED));
      bprovider.PropertySpecificBuilders.Add("adm-SearchAttrPasswordNotRequired", (SimpleItemFilterBuilder)new UserAccountControlFilterBuilder(ADS_USER_FLAG_ENUM.ADS_UF_PASSWD_NOTREQD));
      bprovider.PropertySpecificBuilders.Add("adm-SearchAttrReversiblePasswordEncryption", (SimpleItemFilterBuilder)new UserAccountControlFilterBuilder(ADS_USER_FLAG_ENUM.ADS_UF_ENCRYPTED_TEXT_PASSWORD_ALLOWED));
      bprovider.PropertySpecificBuilders.Add("adm-SearchAttrHomeDirectoryRequired", (SimpleItemFilterBuilder)new UserAccountControlFilterBuilder(ADS_USER_FLAG_ENUM.ADS_UF_HOMEDIR_REQUIRED));
      bprovider.PropertySpecificBuilders.Add("adm-SearchAttrMNSLogonAccount", (SimpleItemFilterBuilder)new UserAccountControlFilterBuilder(ADS_USER_FLAG_ENUM.ADS_UF_MNS_LOGON_ACCOUNT));
      bprovider.PropertySpecificBuilders.Add("adm-SearchAttrTrustedForDelegation", (SimpleItemFilterBuilder)new UserAccountControlFilterBuilder(ADS_USER_FLAG_ENUM.ADS_UF_TRUSTED_FOR_DELEGATION));
      bprovider.PropertySpecificBuilders.Add("adm-SearchAttrNotDelegated", (SimpleItemFilterBuilder)new UserAccountControlFilterBuilder(ADS_USER_FLAG_ENUM.ADS_UF_NOT_DELEGATED));
      bprovider.PropertySpecificBuilders.Add("adm-SearchAttrUseDesKeyOnly", (SimpleItemFilterBuilder)new UserAccountControlFilterBuilder(ADS_USER_FLAG_ENUM.ADS_UF_USE_DES_KEY_ONLY));
      bprovider.PropertySpecificBuilders.Add("adm-SearchAttrDoNotRequirePreAuthentication", (SimpleItemFilterBuilder)new UserAccountControlFilterBuilder(ADS_USER_FLAG_ENUM.ADS_UF_DONT_REQUIRE_PREAUTH));
      bprovider.PropertySpecificBuilders.Add("adm-SearchAttrTrustedToAuthenticateForDelegation", (SimpleItemFilterBuilder)new UserAccountControlFilterBuilder(ADS_USER_FLAG_ENUM.ADS_UF_TRUSTED_TO_AUTHENTICATE_FOR_DELEGATION));
      // Lockout and guest cannot be expressed as a plain bit test. Their builders search the
      // directory or read the current domain's SID while the filter is being built.
      bprovider.PropertySpecificBuilders.Add("adm-SearchAttrLockout", (SimpleItemFilterBuilder)new LockoutAccountFilterBuilder());
      bprovider.PropertySpecificBuilders.Add("adm-SearchAttrGuest", (SimpleItemFilterBuilder)new GuestFilterBuilder());
      bprovider.PropertySpecificBuilders.Add("adm-SearchAttrTemporaryDuplicateAccount", (SimpleItemFilterBuilder)new UserAccountControlFilterBuilder(ADS_USER_FLAG_ENUM.ADS_UF_TEMP_DUPLICATE_ACCOUNT));
      bprovider.PropertySpecificBuilders.Add("adm-SearchAttrPacMustNotBeIncluded", (SimpleItemFilterBuilder)new UserAccountControlFilterBuilder(ADS_USER_FLAG_ENUM.ADS_UF_NO_AUTH_DATA_REQUIRED));
      bprovider.PropertySpecificBuilders.Add("adm-SearchAttrChangePasswordAtLogon", (SimpleItemFilterBuilder)new ChangePasswordAtLogonFilterBuilder());
      bprovider.PropertySpecificBuilders.Add("adm-SearchAttrMailEnabled", (SimpleItemFilterBuilder)new MailEnabledFilterBuilder());
      bprovider.PropertySpecificBuilders.Add("adm-SearchAttrComputerType", (SimpleItemFilterBuilder)new ComputerTypeFilterBuilder());
      bprovider.PropertySpecificBuilders.Add("adm-SearchAttrGroupType", (SimpleItemFilterBuilder)new GroupTypeFilterBuilder());
      // Membership type gets "objectGuid" as the attribute its builder works with.
      bprovider.PropertySpecificBuilders.Add("adm-SearchAttrMembershipType", (SimpleItemFilterBuilder)new MembershipTypeFilterBuilder("objectGuid"));
      // The bool is the direct flag of OnPremiseDNAttributeFilterBuilder. False allows member
      // values from other domains of the forest to be expanded transitively. True matches only the
      // given DNs.
      bprovider.PropertySpecificBuilders.Add("adm-SearchAttrMembers", (SimpleItemFilterBuilder)new MemberFilterBuilder(false));
      bprovider.PropertySpecificBuilders.Add("adm-SearchAttrDirectMembers", (SimpleItemFilterBuilder)new MemberFilterBuilder(true));
      // Transitive memberOf uses MemberOfFilterBuilder, which limits expansion to groups and adds
      // the cloud-aware empty and equality handling.
      bprovider.PropertySpecificBuilders.Add("adm-SearchAttrMemberOf", (SimpleItemFilterBuilder)new MemberOfFilterBuilder());
      bprovider.PropertySpecificBuilders.Add("adm-SearchAttrDirectMemberOf", (SimpleItemFilterBuilder)new DirectMemberOfFilterBuilder());
      // directReports is matched directly. adm-SearchAttrSubordinates uses the same attribute
      // without the direct flag, so it expands across domains through the in-chain rule.
      bprovider.PropertySpecificBuilders.Add("directReports", (SimpleItemFilterBuilder)new AzureADValueAwareBackLinkDNAttributeFilterBuilder("directReports", true));
      bprovider.PropertySpecificBuilders.Add("adm-SearchAttrSubordinates", (SimpleItemFilterBuilder)new AzureADValueAwareBackLinkDNAttributeFilterBuilder("directReports", false));
      // All managers follow the manager attribute non-directly. Direct primary managers test
      // managedBy as it is. Both pass DN values through ConvertDNValue first.
      bprovider.PropertySpecificBuilders.Add("adm-SearchAttrAllManagers", (SimpleItemFilterBuilder)new OnPremiseDNAttributeFilterBuilder("manager", false, null, new Func<string, ConvertCriteriaContext, string>(ConvertDNValue)));
      bprovider.PropertySpecificBuilders.Add("adm-SearchAttrDirectManagedByPrimary", (SimpleItemFilterBuilder)new OnPremiseDNAttributeFilterBuilder("managedBy", true, null, new Func<string, ConvertCriteriaContext, string>(ConvertDNValue)));
      bprovider.PropertySpecificBuilders.Add("adm-SearchAttrDirectManagedObjectsPrimary", (SimpleItemFilterBuilder)new DirectPrimaryManagedObjectsFilterBuilder());
      bprovider.PropertySpecificBuilders.Add("adm-SearchAttrManagedByPrimary", (SimpleItemFilterBuilder)new PrimaryOwnersFilterBuilder());
      bprovider.PropertySpecificBuilders.Add("adm-SearchAttrManagedObjectsPrimary", (SimpleItemFilterBuilder)new PrimaryManagedObjectsFilterBuilder());
      bprovider.PropertySpecificBuilders.Add("adm-SearchAttrDirectOwners", (SimpleItemFilterBuilder)new OwnersFilterBuilder(false));
      bprovider.PropertySpecificBuilders.Add("adm-SearchAttrOwners", (SimpleItemFilterBuilder)new OwnersFilterBuilder(true));
      // Direct managed objects are matched through the managedObjects attribute. Transitive
      // managed objects use ManagedObjectsFilterBuilder with objectGuid.
      bprovider.PropertySpecificBuilders.Add("adm-SearchAttrDirectManagedObjects", (SimpleItemFilterBuilder)new DirectManagedObjectsFilterBuilder("managedObjects", null));
      bprovider.PropertySpecificBuilders.Add("adm-SearchAttrManagedObjects", (SimpleItemFilterBuilder)new ManagedObjectsFilterBuilder("objectGuid", true));
      // Each mailbox feature passes an attribute, a bit and an invertValue flag. The ActiveSync
      // and OWA entries pass true on msExchOmaAdminWirelessEnable, and the hold and unified
      // messaging entries pass false. BitPropertyFilterBuilder decides how invertValue is applied.
      bprovider.PropertySpecificBuilders.Add("adm-SearchAttrActiveSyncEnabled", (SimpleItemFilterBuilder)new MailboxFeatureStatusFilterBuilder("msExchOmaAdminWirelessEnable", 4, true));
      bprovider.PropertySpecificBuilders.Add("adm-SearchAttrOwaForDevicesEnabled", (SimpleItemFilterBuilder)new MailboxFeatureStatusFilterBuilder("msExchOmaAdminWirelessEnable", 8, true));
      bprovider.PropertySpecificBuilders.Add("adm-SearchAttrLitigationHoldEnabled", (SimpleItemFilterBuilder)new MailboxFeatureStatusFilterBuilder("msExchELCMailboxFlags", 8, false));
      bprovider.PropertySpecificBuilders.Add("adm-SearchAttrRetentionHoldEnabled", (SimpleItemFilterBuilder)new MailboxFeatureStatusFilterBuilder("msExchELCMailboxFlags", 1, false));
      bprovider.PropertySpecificBuilders.Add("adm-SearchAttrUnifiedMessagingEnabled", (SimpleItemFilterBuilder)new MailboxFeatureStatusFilterBuilder("msExchUMEnabledFlags", 1, false));
      bprovider.PropertySpecificBuilders.Add("adm-O365ObjectId", (SimpleItemFilterBuilder)new M365ObjectIdFilterBuilder());
      // The directory type property is fixed to OnPremise, so criteria on it are resolved against
      // this converter's own type.
      bprovider.PropertySpecificBuilders.Add("adm-SearchAttrDirectoryType", (SimpleItemFilterBuilder)new DirectoryTypePropertyFilterBuilder(DirectoryType.OnPremise));
      // int.MinValue sets only the highest bit of systemFlags.
      bprovider.PropertySpecificBuilders.Add("adm-SearchAttrDenyDelete", (SimpleItemFilterBuilder)new SystemFlagsAttributeFilterBuilder(int.MinValue));
      // Deny-move tests bit 67108864 of systemFlags in the same way deny-delete tests the top bit.
      bprovider.PropertySpecificBuilders.Add("adm-SearchAttrDenyMove", (SimpleItemFilterBuilder)new SystemFlagsAttributeFilterBuilder(67108864));
      return bprovider;
    }

    /// <summary>
    /// Both the true and the false filter require mailNickname and msExchHomeServerName. An object
    /// without those attributes therefore matches neither value of the feature.
    /// </summary>
    private class MailboxFeatureStatusFilterBuilder : BitPropertyFilterBuilder
    {
      public MailboxFeatureStatusFilterBuilder(string property, int flag, bool invertValue)
        : base(property, flag, invertValue)
      {
      }

      /// <summary>
      /// A mailbox feature is reported only for objects that have both mailNickname and
      /// msExchHomeServerName. The bit test comes from the base class.
      /// </summary>
      protected override void AddTrueValueFilterCore(StringBuilder result)
      {
        result.Append("(&");
        result.Append(FilterBuilder.CreateAttributeHasValueFilter("mailNickname"));
        result.Append(FilterBuilder.CreateAttributeHasValueFilter("msExchHomeServerName"));
        // The base true filter adds one complete term, which is nested inside the AND opened
        // above. The closing parenthesis after it depends on that.
        base.AddTrueValueFilterCore(result);
        result.Append(")");
      }

      /// <summary>
      /// False means a mailbox whose property is absent or does not have the flag bit set.
      /// </summary>
      protected override void AddFalseValueFilterCore(StringBuilder result)
      {
        result.Append("(&");
        result.Append(FilterBuilder.CreateAttributeHasValueFilter("mailNickname"));
        result.Append(FilterBuilder.CreateAttributeHasValueFilter("msExchHomeServerName"));
        // The false filter is built here directly from Property and Flag, without calling the base
        // class. Example: msExchELCMailboxFlags=8 with flag 1 fails the bit test, the negation
        // matches, and so retention hold counts as false for that mailbox.
        result.Append("(|");
        result.Append(FilterBuilder.CreateAttributeDoesNotHaveValueFilter(Property));
        result.Append("(!");
        result.Append(FilterBuilder.CreateBitOrMatch(Property, Flag));
        result.Append(")");
        result.Append(")");
        result.Append(")");
      }
    }

    /// <summary>
    /// The null passed to the base constructor means the property name is taken from each call's
    /// property argument.
    /// </summary>
    private class LastLogonPropertyFilterBuilder : TimestampPropertyFilterBuilder
    {
      public LastLogonPropertyFilterBuilder()
        : base(null)
      {
      }

      /// <summary>
      /// Either special value is treated as "never logged on": the attribute is missing or holds
      /// the unspecified value.
      /// </summary>
      protected override bool AddIsSpecialValueFilter(string property, TimestampSpecialValue specialValue, StringBuilder result)
      {
        // specialValue is not read, so every special value produces the same OR: attribute absent,
        // or attribute holding the unspecified value.
        result.Append("(|");
        result.Append(FilterBuilder.CreateAttributeDoesNotHaveValueFilter(property));
        AddIsUnspecifiedFilter(property, result);
        result.Append(")");
        return true;
      }

      /// <summary>
      /// This is the exact complement of the special-value filter: the attribute is present and
      /// does not hold the unspecified value. The method returns true in every case.
      /// </summary>
      protected override bool AddIsNotSpecialValueFilter(string property, TimestampSpecialValue specialValue, StringBuilder result)
      {
        result.Append("(&");
        result.Append(FilterBuilder.CreateAttributeHasValueFilter(property));
        result.Append("(!");
        AddIsUnspecifiedFilter(property, result);
        result.Append(")");
        result.Append(")");
        return true;
      }
    }

    private class ChangePasswordAtLogonFilterBuilder : BoolVirtualPropertyFilterBuilder
    {
      public ChangePasswordAtLogonFilterBuilder()
        : base(null)
      {
      }

      /// <summary>
      /// True requires pwdLastSet to be 0 and userAccountControl bit 65536 to be clear.
      /// </summary>
      protected override void AddTrueValueFilter(ConvertCriteriaContext context, StringBuilder result)
      {
        result.Append("(&");
        // 0L formatted with the invariant culture gives "0", so this term is pwdLastSet=0.
        result.Append(FilterBuilder.Create("pwdLastSet", 0L.ToString(CultureInfo.InvariantCulture)));
        result.Append("(!");
        // With a single-bit mask, a bit-AND match gives the same result as a bit-OR match. The
        // term holds when bit 65536 of userAccountControl is set.
        result.Append(FilterBuilder.CreateBitAndMatch("userAccountControl", 65536));
        result.Append(")");
        result.Append(")");
      }

      /// <summary>
      /// This is the exact complement of the true filter, except that objects without pwdLastSet
      /// match neither filter.
      /// </summary>
      protected override void AddFalseValueFilter(ConvertCriteriaContext context, StringBuilder result)
      {
        // Worked case: pwdLastSet=0 with bit 65536 set fails the true filter but matches here
        // through the second OR branch. pwdLastSet greater than 0 matches through the first branch
        // whatever the bit.
        result.Append("(|");
        result.Append("(&");
        result.Append("(!");
        result.Append(FilterBuilder.Create("pwdLastSet", 0L.ToString(CultureInfo.InvariantCulture)));
        result.Append(")");
        result.Append(FilterBuilder.CreateAttributeHasValueFilter("pwdLastSet"));
        result.Append(")");
        result.Append(FilterBuilder.CreateBitAndMatch("userAccountControl", 65536));
        result.Append(")");
      }
    }

    /// <summary>
    /// Only the true filter is defined here. The false value is left to
    /// BoolVirtualPropertyFilterBuilder.
    /// </summary>
    private class MailEnabledFilterBuilder : BoolVirtualPropertyFilterBuilder
    {
      public MailEnabledFilterBuilder()
        : base(null)
      {
      }

      /// <summary>
      /// Mail-enabled here means having a mailNickname but no home server. It also needs Exchange
      /// attributes, and either no recipient type details or one of the listed bits.
      /// </summary>
      protected override void AddTrueValueFilter(ConvertCriteriaContext context, StringBuilder result)
      {
        result.Append("(&");
        result.Append(FilterBuilder.CreateAttributeHasValueFilter("mailNickname"));
        result.Append(FilterBuilder.CreateAttributeDoesNotHaveValueFilter("msExchHomeServerName"));
        result.Append("(|");
        result.Append(FilterBuilder.CreateAttributeHasValueFilter("legacyExchangeDN"));
        result.Append(FilterBuilder.CreateAttributeHasValueFilter("msExchVersion"));
        result.Append(")");
        result.Append("(|");
        result.Append(FilterBuilder.CreateAttributeDoesNotHaveValueFilter("msExchRecipientTypeDetails"));
        // The recipient-type test is a bitwise-OR match against the mask 34752, so any one of its
        // bits is enough.
        result.Append(FilterBuilder.CreateBitOrMatch("msExchRecipientTypeDetails", 34752L));
        result.Append(")");
        result.Append(")");
      }
    }

    /// <summary>
    /// Values are compared ignoring case. An unknown value returns null, which leaves the result to
    /// the base class.
    /// </summary>
    private class ComputerTypeFilterBuilder : StringEnumVirtualPropertyFilterBuilder
    {
      protected override string GetValueFilter(string value, bool addNegation, ConvertCriteriaContext context)
      {
        OnPremiseConvertCriteriaContext onPremiseContext = (OnPremiseConvertCriteriaContext) context;
        StringComparer comparer = StringComparer.OrdinalIgnoreCase;
        // Server and workstation accounts differ only by whether operatingSystem contains
        // "server". Both require bit 4096 and exclude bit 67108864.
        if (comparer.Equals(value, "server"))
        {
          StringBuilder result = new StringBuilder();
          if (addNegation)
            result.Append("(!");
          result.Append("(&");
          result.Append(FilterBuilder.CreateBitOrMatch("userAccountControl", 4096L));
          result.Append("(!");
          result.Append(FilterBuilder.CreateBitOrMatch("userAccountControl", 67108864L));
          result.Append(")");
          // The substring match finds "server" anywhere in operatingSystem.
          result.Append("(operatingSystem=*server*)");
          result.Append(")");
          if (addNegation)
            result.Append(")");
          return result.ToString();
        }
        if (comparer.Equals(value, "workstation"))
        {
          StringBuilder result = new StringBuilder();
          if (addNegation)
            result.Append("(!");
          result.Append("(&");
          result.Append(FilterBuilder.CreateBitOrMatch("userAccountControl", 4096L));
          result.Append("(!");
          result.Append(FilterBuilder.CreateBitOrMatch("userAccountControl", 67108864L));
          result.Append(")");
          // A negated substring test also holds when operatingSystem is absent, so computer
          // accounts with no operatingSystem count as workstations.
          result.Append("(!(operatingSystem=*server*))");
          result.Append(")");
          if (addNegation)
            result.Append(")");
          return result.ToString();
        }
        if (comparer.Equals(value, "dc"))
        {
          StringBuilder result = new StringBuilder();
          if (addNegation)
            result.Append("(!");
          // The dc value is a single bit test on 8192, wrapped in a negation when asked.
          result.Append(FilterBuilder.CreateBitOrMatch("userAccountControl", 8192L));
          if (addNegation)
            result.Append(")");
          return result.ToString();
        }
        if (comparer.Equals(value, "rodc"))
        {
          // Candidates found by the bit are confirmed through msDS-isRODC. The result is then
          // expressed as an explicit GUID list.
          string rodcFilter = FilterBuilder.CreateBitOrMatch("userAccountControl", 67108864L);
          // This search runs while the filter is being built. The GUID list that follows reflects
          // the directory at that moment, not when the final filter is used.
          IEnumerable<AdmSearchResult> rodcSearchResults = onPremiseContext.FindObjects(rodcFilter, new string[2] {"objectGuid", "msDS-isRODC"});
          // The builder is created only when the first confirmed RODC is found. That is how the
          // code later tells "none found" from "some found".
          StringBuilder innerFilter = (StringBuilder) null;
          foreach (AdmSearchResult searchResult in rodcSearchResults)
          {
            Guid? objectGuid = searchResult.GetObjectGuid();
            // A result without a GUID, or whose msDS-isRODC reads false, is skipped even when it
            // passed the bit filter.
            if (objectGuid.HasValue && searchResult.GetValue<bool>("msDS-isRODC"))
            {
              if (innerFilter == null)
              {
                innerFilter = new StringBuilder();
                if (addNegation)
                  innerFilter.Append("(!");
                innerFilter.Append("(|");
              }
              // Two confirmed RODCs give "(|(objectGuid=g1)(objectGuid=g2))", or that OR wrapped
              // in "(!...)" when negated.
              innerFilter.Append(FilterBuilder.Create("objectGuid", objectGuid.Value));
            }
          }
          if (innerFilter != null)
          {
            innerFilter.Append(")");
            if (addNegation)
              innerFilter.Append(")");
            return innerFilter.ToString();
          }
          // With no RODC found, the filter matches nothing, or everything when negated.
          return addNegation ? "(objectClass=*)" : "(!(objectClass=*))";
        }
        return null;
      }
    }

    /// <summary>
    /// The private overload builds the positive filter for a value. The override then adds negation
    /// once through FilterBuilder.CreateNegation, so no branch has to deal with negation.
    /// </summary>
    private class GroupTypeFilterBuilder : StringEnumVirtualPropertyFilterBuilder
    {
      protected override string GetValueFilter(string value, bool addNegation, ConvertCriteriaContext context)
      {
        string result = GetValueFilter(value);
        if (result == null)
          return null;
        if (addNegation)
          result = FilterBuilder.CreateNegation(result);
        return result;
      }

      private static string GetValueFilter(string value)
      {
        StringComparer comparer = StringComparer.OrdinalIgnoreCase;
        if (comparer.Equals(value, "security"))
          return FilterBuilder.CreateBitOrMatch("groupType", -2147483648L);
        if (comparer.Equals(value, "distribution"))
        {
          StringBuilder result = new StringBuilder();
          result.Append("(&");
          // The presence term keeps objects without groupType out. Without it, the negated
          // security test would also match every non-group object.
          result.Append(FilterBuilder.CreateAttributeHasValueFilter("groupType"));
          result.Append("(!");
          result.Append(FilterBuilder.CreateBitOrMatch("groupType", -2147483648L));
          result.Append(")");
          result.Append(")");
          return result.ToString();
        }
        if (comparer.Equals(value, "microsoft 365"))
          return FilterBuilder.CreateNoObjectFilter();
        if (comparer.Equals(value, "system"))
          return FilterBuilder.CreateBitOrMatch("groupType", 1L);
        // -2147483644 is the security bit plus 4. Bit-AND requires both, so this means a security
        // group of the local kind. The global and universal entries use +2 and +8 in the same way.
        if (comparer.Equals(value, "local security"))
          return FilterBuilder.CreateBitAndMatch("groupType", -2147483644);
        if (comparer.Equals(value, "local distribution"))
        {
          StringBuilder result = new StringBuilder();
          result.Append("(&");
          // The bit 4 test can only hold on an object that has groupType, so no separate presence
          // term is needed here. The same holds for the global and universal distribution
          // branches.
          result.Append(FilterBuilder.CreateBitOrMatch("groupType", 4L));
          result.Append("(!");
          result.Append(FilterBuilder.CreateBitOrMatch("groupType", -2147483648L));
          result.Append(")");
          result.Append(")");
          return result.ToString();
        }
        if (comparer.Equals(value, "global security"))
          return FilterBuilder.CreateBitAndMatch("groupType", -2147483646);
        if (comparer.Equals(value, "global distribution"))
        {
          StringBuilder result = new StringBuilder();
          result.Append("(&");
          result.Append(FilterBuilder.CreateBitOrMatch("groupType", 2L));
          result.Append("(!");
          result.Append(FilterBuilder.CreateBitOrMatch("groupType", -2147483648L));
          result.Append(")");
          result.Append(")");
          return result.ToString();
        }
        if (comparer.Equals(value, "universal security"))
          return FilterBuilder.CreateBitAndMatch("groupType", -2147483640);
        if (comparer.Equals(value, "universal distribution"))
        {
          StringBuilder result = new StringBuilder();
          result.Append("(&");
          result.Append(FilterBuilder.CreateBitOrMatch("groupType", 8L));
          result.Append("(!");
          result.Append(FilterBuilder.CreateBitOrMatch("groupType", -2147483648L));
          result.Append(")");
          result.Append(")");
          return result.ToString();
        }
        // The plain scope values test one bit and ignore the security bit, so they match both
        // security and distribution groups of that scope.
        if (comparer.Equals(value, "local"))
          return FilterBuilder.CreateBitOrMatch("groupType", 4L);
        if (comparer.Equals(value, "global"))
          return FilterBuilder.CreateBitOrMatch("groupType", 2L);
        if (comparer.Equals(value, "universal"))
          return FilterBuilder.CreateBitOrMatch("groupType", 8L);
        // The groupType check restricts the result to groups.
        if (comparer.Equals(value, "mail-enabled"))
        {
          StringBuilder result = new StringBuilder();
          result.Append("(&");
          result.Append(FilterBuilder.CreateAttributeHasValueFilter("groupType"));
          AddMailEnabledGroupFilter(result);
          result.Append(")");
          return result.ToString();
        }
        if (comparer.Equals(value, "mail-enabled security"))
        {
          StringBuilder result = new StringBuilder();
          result.Append("(&");
          // The security bit test already requires groupType, so this branch needs no presence
          // term.
          result.Append(FilterBuilder.CreateBitOrMatch("groupType", -2147483648L));
          AddMailEnabledGroupFilter(result);
          result.Append(")");
          return result.ToString();
        }
        if (comparer.Equals(value, "mail-enabled distribution"))
        {
          StringBuilder result = new StringBuilder();
          result.Append("(&");
          // Mail-enabled distribution combines presence of groupType, no security bit, and the
          // shared mail-enabled term.
          result.Append(FilterBuilder.CreateAttributeHasValueFilter("groupType"));
          result.Append("(!");
          result.Append(FilterBuilder.CreateBitOrMatch("groupType", -2147483648L));
          result.Append(")");
          AddMailEnabledGroupFilter(result);
          result.Append(")");
          return result.ToString();
        }
        return null;
      }

      /// <summary>
      /// The method appends one complete AND term. Callers nest it inside their own AND, and it
      /// does not close the caller's parenthesis.
      /// </summary>
      private static void AddMailEnabledGroupFilter(StringBuilder result) {
        result.Append("(&");
        result.Append(FilterBuilder.CreateAttributeHasValueFilter("mailNickname"));
        result.Append("(|");
        result.Append(FilterBuilder.CreateAttributeDoesNotHaveValueFilter("msExchRecipientTypeDetails"));
        // The recipient-type part holds when msExchRecipientTypeDetails is absent or when any bit
        // of the mask 1792 is set.
        result.Append(FilterBuilder.CreateBitOrMatch("msExchRecipientTypeDetails", 1792L));
        result.Append(")");
        result.Append(")");
      }
    }

    /// <summary>
    /// Nulls go to the base constructor. This builder always names its attributes itself and
    /// ignores the property argument it receives.
    /// </summary>
    private class DirectPrimaryManagedObjectsFilterBuilder : DNAttributeFilterBuilderBase
    {
      public DirectPrimaryManagedObjectsFilterBuilder()
        : base(null, null)
      {
      }

      protected override void AddEmptyOperatorFilter(string property, bool isEmpty, ContextObjectTypeInfo typeInfo, ConvertCriteriaContext context, StringBuilder result)
      {
        // isEmpty is passed as the negation argument, so "empty" becomes "no managedObjects value"
        // and "not empty" becomes a plain presence test.
        AddPropertyOperatorValueFilter("managedObjects", "=", "*", isEmpty, result); 
      }

      /// <summary>
      /// Several values are wrapped in one combinator. A single value is emitted bare.
      /// </summary>
      protected override void AddEqualOperatorFilter(string property, object[] values, LogicalOperator logicalOperator, bool addNegation, ContextObjectTypeInfo typeInfo, ConvertCriteriaContext context, StringBuilder result) {
                // Example: two values with Or give "(|<term1><term2>)". One value gives only its
                // term.
                if (values.Length > 1) {
          result.Append("(" + FormatLogicalOperator(logicalOperator));
                }
        foreach (object v in values) {
          string value = v as string;
          // A value that is not a string rejects the whole criteria with an invalid-DN error.
          if (value == null)
            throw CreateInvalidCriteriaException(DirectoryStrings.InvalidDNValue, null);
          // The DN is translated before the domain check below, so a value hidden in a cloud
          // domain is tested by the domain of its on-premises source.
          value = ConvertDNValue(value, context);
          AddEqualValueFilter(value, addNegation, context, result);
        }
                if (values.Length > 1) { 
          result.Append(")");
                }
            }

      private void AddEqualValueFilter(string value, bool addNegation, ConvertCriteriaContext context, StringBuilder result)
      {
        // A value in the search base's domain is matched through managedObjects. A value from
        // another domain is matched by its managedBy DN when it has one.
        if (AreDNsFromSameDomain(value, context.SearchBaseDN))
        {
          AddDefaultFilter(value, addNegation, context, result);
        }
        else
        {
          // Only managedBy is requested. When the object is not found, or has no managedBy, the
          // managedObjects match is used.
          AdmSearchResult valueAttributes = context.FindObject(value, new string[] {"managedBy"});
          if (valueAttributes == null)
          {
            AddDefaultFilter(value, addNegation, context, result);
          }
          else
          {
            string managedBy = valueAttributes.GetValue<string>("managedBy");
            if (managedBy == null)
              AddDefaultFilter(value, addNegation, context, result);
            else
              AddDNPropertyEqualOperatorFilter("distinguishedName", true, managedBy, addNegation, context, result);
          }
        }
      }

      private void AddDefaultFilter(string value, bool addNegation, ConvertCriteriaContext context, StringBuilder result) {
        AddDNPropertyEqualOperatorFilter("managedObjects", true, value, addNegation, context, result);
            }
        }

    private class PrimaryOwnersFilterBuilder : DNAttributeFilterBuilderBase
    {
      public PrimaryOwnersFilterBuilder()
        : base(null, null)
      {
      }

      /// <summary>
      /// Primary owners are empty exactly when managedBy has no value. isEmpty acts as the negation
      /// flag.
      /// </summary>
      protected override void AddEmptyOperatorFilter(string property, bool isEmpty, ContextObjectTypeInfo typeInfo, ConvertCriteriaContext context, StringBuilder result)
      {
        AddPropertyOperatorValueFilter("managedBy", "=", "*", isEmpty, result);
      }

      protected override void AddEqualOperatorFilter(string property, object[] values, LogicalOperator logicalOperator, bool addNegation, ContextObjectTypeInfo typeInfo, ConvertCriteriaContext context, StringBuilder result) {
                if (values.Length > 1) {
          result.Append("(" + FormatLogicalOperator(logicalOperator));
                }
        foreach (object v in values) {
          string value = v as string;
          if (value == null)
            throw CreateInvalidCriteriaException(DirectoryStrings.InvalidDNValue, null);
          value = ConvertDNValue(value, context);
          AddEqualValueOperatorFilter(value, addNegation, context, result);
        }
                if (values.Length > 1) { 
          result.Append(")");
                }
            }

      /// <summary>
      /// An owner also matches objects managed by any group the owner belongs to. With negation,
      /// the terms are AND-ed, so none of them may match.
      /// </summary>
      private void AddEqualValueOperatorFilter(string value, bool addNegation, ConvertCriteriaContext context, StringBuilder result)
      {
        // GetParentGroups returns the GUIDs of groups the value belongs to. Example: owner U in
        // groups G1 and G2 gives an OR of managedBy equal to U, G1 and G2.
        Guid[] parentGroups = context.GetParentGroups(value);
        if (parentGroups.Length > 0)
        {
          result.Append("(");
          result.Append(FormatLogicalOperator(addNegation ? LogicalOperator.And : LogicalOperator.Or));
          AddDNPropertyEqualOperatorFilter("managedBy", true, value, addNegation, context, result);
          foreach (Guid groupGuid in parentGroups)
          {
            // Group terms compare managedBy with the GUID form from AdsPath.FormatGuid, not with a
            // DN. Each term is appended with the same negation flag as the DN term.
            string valueString = AdsPath.FormatGuid(groupGuid);
            AddPropertyOperatorValueFilter("managedBy", "=", valueString, addNegation, result);
          }
          result.Append(")");
        }
        else
          AddDNPropertyEqualOperatorFilter("managedBy", true, value, addNegation, context, result);
      }
        }

    private class PrimaryManagedObjectsFilterBuilder : DNAttributeFilterBuilderBase
    {
      public PrimaryManagedObjectsFilterBuilder()
        : base(null, null)
      {
      }

      /// <summary>
      /// The empty operator is rejected for this property.
      /// </summary>
      protected override void AddEmptyOperatorFilter(string property, bool isEmpty, ContextObjectTypeInfo typeInfo, ConvertCriteriaContext context, StringBuilder result)
      {
        // The empty operator is rejected with the localized unsupported-operator message, naming
        // the operator and this property.
        throw CreateInvalidCriteriaException(string.Format(CultureInfo.CurrentCulture, DirectoryStrings.OperatorNotSupportedForPropertyTemplate, "empty", "adm-SearchAttrManagedObjectsPrimary"), null);
      }

      protected override void AddEqualOperatorFilter(string property, object[] values, LogicalOperator logicalOperator, bool addNegation, ContextObjectTypeInfo typeInfo, ConvertCriteriaContext context, StringBuilder result) {
                if (values.Length > 1) {
          result.Append("(" + FormatLogicalOperator(logicalOperator));
                }
        foreach (object v in values) {
          string value = v as string;
          if (value == null)
            throw CreateInvalidCriteriaException(DirectoryStrings.InvalidDNValue, null);
          value = ConvertDNValue(value, context);
          AddEqualValueOperatorFilter(value, addNegation, context, result);
        }
                if (values.Length > 1) { 
          result.Append(")");
                }
            }

      private void AddEqualValueOperatorFilter(string value, bool addNegation, ConvertCriteriaContext context, StringBuilder result)
      {
        // The value's managedBy is read first. An object without it, or one that cannot be found,
        // is matched through managedObjects instead.
        AdmSearchResult valueAttributes = context.FindObject(value, new string[] {"managedBy"});
        if (valueAttributes == null)
        {
          AddDefaultFilter(value, addNegation, context, result);
        }
        else
        {
          string managedBy = valueAttributes.GetValue<string>("managedBy");
          if (managedBy == null)
            AddDefaultFilter(value, addNegation, context, result);
          else
          {
            // A manager that is a group also makes the group's members count as managers.
            ICollection<Guid> groupMembers = context.GetGroupMembers(managedBy);
            // No members, whether because the manager is not a group or because the group is
            // empty, leaves just the distinguishedName term.
            if (groupMembers.Count == 0)
              AddDNPropertyEqualOperatorFilter("distinguishedName", true, managedBy, addNegation, context, result);
            else
            {
              result.Append("(");
              result.Append(FormatLogicalOperator(addNegation ? LogicalOperator.And : LogicalOperator.Or));
              AddDNPropertyEqualOperatorFilter("distinguishedName", true, managedBy, addNegation, context, result);
              foreach (Guid memberGuid in groupMembers)
                AddPropertyOperatorValueFilter("objectGuid", "=", Transform.ToRfc2254HexString(memberGuid.ToByteArray()), addNegation, result);
              result.Append(")");
            }
          }
        }
      }

      private void AddDefaultFilter(string value, bool addNegation, ConvertCriteriaContext context, StringBuilder result) {
        AddDNPropertyEqualOperatorFilter("managedObjects", true, value, addNegation, context, result);
            }
        }

    /// <summary>
    /// includeParentGroups is passed to OwnersFilterBuilderBase. The DirectoryType override tells
    /// that base class these are on-premises owners.
    /// </summary>
    private class OwnersFilterBuilder : OwnersFilterBuilderBase
    {
      public OwnersFilterBuilder(bool includeParentGroups)
        : base(includeParentGroups, null)
      {
      }

      protected override DirectoryType DirectoryType
      {
        [DebuggerStepThrough]
        get
        {
          return DirectoryType.OnPremise;
        }
      }

      /// <summary>
      /// Empty means no managedBy and no backend owners. Not empty means either one exists.
      /// </summary>
      protected override void AddEmptyOperatorFilter(string property, bool isEmpty, ContextObjectTypeInfo typeInfo, ConvertCriteriaContext context, StringBuilder result)
      {
        if (isEmpty)
        {
          result.Append("(&");
          result.Append(FilterBuilder.CreateAttributeDoesNotHaveValueFilter("managedBy"));
          // The backend side of the ownership check comes from the base class, with true for the
          // empty case here and false for the not-empty case below.
          AddFilterBackendOwnersEmptyFilter(true, context, result);
          result.Append(")");
        }
        else
        {
          result.Append("(|");
          result.Append(FilterBuilder.CreateAttributeHasValueFilter("managedBy"));
          AddFilterBackendOwnersEmptyFilter(false, context, result);
          result.Append(")");
        }
      }

      protected override void AddEqualOperatorFilter(IDictionary<Guid, string> ownerGuid2DNs, bool addNegation, ContextObjectTypeInfo typeInfo, ConvertCriteriaContext context, StringBuilder result)
      {
        // Negation wraps the whole OR once, so each managedBy term below is appended with false.
        if (addNegation)
          result.Append("(!");
        result.Append("(");
        result.Append(FormatLogicalOperator(LogicalOperator.Or));
        // The DN syntax handler from the service schema turns each owner DN into the value written
        // into the filter.
        Syntax handler = ((IDirectorySchema) ServiceDirectorySchemaProvider.Schema).GetSyntax(SyntaxType.DN);
        // The dictionary is keyed by GUID, so each owner contributes one managedBy term, using its
        // DN.
        foreach (KeyValuePair<Guid, string> pair in ownerGuid2DNs)
        {
          string value = ToFilterValue(pair.Value, handler, null, context);
          AddPropertyOperatorValueFilter("managedBy", "=", value, false, result);
        }
        // This adds the backend owner list inside the same OR.
        AddEqualAdmManagedByListGuidsFilter(ownerGuid2DNs, context, result);
        result.Append(")");
        if (addNegation)
          result.Append(")");
      }
    }

    private class M365ObjectIdFilterBuilder : SimpleItemFilterBuilder
    {
      public M365ObjectIdFilterBuilder()
              : base(null)
      {
      }

      public override void AddFilter(SimpleCriteriaItem item, ContextObjectTypeInfo typeInfo, ConvertCriteriaContext context, StringBuilder result)
      {
        // "empty" is rejected before base.AddFilter dispatches, so no empty filter is ever built
        // for this property.
        if (CriteriaOperators.Comparer.Equals(item.Operator, "empty"))
          throw CreateInvalidCriteriaException(string.Format(CultureInfo.CurrentCulture, DirectoryStrings.OperatorNotSupportedForPropertyTemplate, "empty", "adm-O365ObjectId"), null);
        base.AddFilter(item, typeInfo, context, result);
      }

      protected override void AddEqualOperatorFilter(SimpleCriteriaItem item, ConvertCriteriaContext context, StringBuilder result)
      {
        List<Guid> values = GetValues(item);
        // Without any usable GUID value, equality matches nothing.
        if (values.Count == 0)
        {
          result.Append("(!(objectClass=*))");
          return;
        }
        // The OR over adm-O365ObjectId is put into an advanced item for every type ("*"). This
        // lets AddExtendingObjectGuidsFilter search extending objects with it.
        string advancedFilter = FilterBuilder.CombineWithOr("adm-O365ObjectId", values);
        Criteria.Criteria criteria = new Criteria.Criteria();
        criteria.AddType("*", new AdvancedCriteriaItem { LdapFilter = advancedFilter });
        // If no extending object matches, nothing matches.
        if (!AddExtendingObjectGuidsFilter(DirectoryType.OnPremise, criteria, false, context, result))
          result.Append("(!(objectClass=*))");
      }

      protected override void AddNotEqualOperatorFilter(SimpleCriteriaItem item, ConvertCriteriaContext context, StringBuilder result)
      {
        // Without any usable GUID value, inequality matches everything.
        List<Guid> values = GetValues(item);
        if (values.Count == 0)
        {
          result.Append("(objectClass=*)");
          return;
        }
        string advancedFilter = FilterBuilder.CombineWithOr("adm-O365ObjectId", values);
        Criteria.Criteria criteria = new Criteria.Criteria();
        criteria.AddType("*", new AdvancedCriteriaItem { LdapFilter = advancedFilter });
        // If no extending object matches, everything matches.
        if (!AddExtendingObjectGuidsFilter(DirectoryType.OnPremise, criteria, true, context, result))
          result.Append("(objectClass=*)");
      }

      /// <summary>
      /// Values that are not byte arrays are skipped.
      /// </summary>
      private static List<Guid> GetValues(SimpleCriteriaItem item)
      {
        // Values are read through GetValuesSafe with ServiceContext.Instance.
        object[] values = item.GetValuesSafe(ServiceContext.Instance, false);
        List<Guid> result = new List<Guid>(values.Length);
        foreach (object v in values)
        {
          var valueBytes = v as byte[];
          if (valueBytes != null)
            result.Add(new Guid(valueBytes));
        }
        return result;
      }
    }

    private class LockoutAccountFilterBuilder : BoolVirtualPropertyFilterBuilder
    {
      public LockoutAccountFilterBuilder()
        : base(null)
      {
      }

      /// <summary>
      /// True asks for the GUID list of locked-out accounts. False asks for the same list negated.
      /// </summary>
      protected override void AddTrueValueFilter(ConvertCriteriaContext context, StringBuilder result)
      {
        AddFilterCore(context, false, result);
      }

      protected override void AddFalseValueFilter(ConvertCriteriaContext context, StringBuilder result)
      {
        AddFilterCore(context, true, result);
      }

      /// <summary>
      /// Locked-out accounts are first narrowed down by a non-zero lockoutTime. Bit 16 of the
      /// computed control value then confirms the lockout. The result is a GUID list, because the
      /// computed attribute cannot be filtered on.
      /// </summary>
      private static void AddFilterCore(ConvertCriteriaContext context, bool negate, StringBuilder result)
      {
        OnPremiseConvertCriteriaContext onPremiseContext = (OnPremiseConvertCriteriaContext) context;
        // The candidate filter is "(&<lockoutTime present>(!(lockoutTime=0)))". Only accounts
        // whose lockoutTime is non-zero are read.
        string lockoutFilter = "(&" + FilterBuilder.CreateAttributeHasValueFilter("lockoutTime") + "(!" + FilterBuilder.Create("lockoutTime", 0L.ToString(CultureInfo.InvariantCulture)) + "))";
        // The search runs while the filter is being built, and the computed attribute is read on
        // each result.
        IEnumerable<AdmSearchResult> lockoutSearchResults = onPremiseContext.FindObjects(lockoutFilter, new string[2] {"msDS-User-Account-Control-Computed", "objectGuid"});
        List<Guid> usersGuids = (List<Guid>) null;
        foreach (AdmSearchResult searchResult in lockoutSearchResults)
        {
          Guid? userGuid = searchResult.GetObjectGuid();
          // A computed value with bit 16 set, such as 16 or 48, includes the account. A value of 0
          // excludes it even though lockoutTime is non-zero.
          if (userGuid.HasValue && (searchResult.GetValue<int>("msDS-User-Account-Control-Computed") & 16) != 0)
          {
            if (usersGuids == null)
              usersGuids = new List<Guid>();
            usersGuids.Add(userGuid.Value);
          }
        }
        // With nobody locked out, true matches nothing and false matches everything.
        if (usersGuids == null)
        {
          if (negate)
            result.Append("(objectClass=*)");
          else
            result.Append("(!(objectClass=*))");
        }
        else
        {
          if (negate)
            result.Append("(!");
          // The confirmed accounts become one OR of objectGuid terms, wrapped in "(!...)" for
          // false.
          result.Append(FilterBuilder.CombineWithOr("objectGuid", (ICollection<Guid>) usersGuids));
          if (negate)
            result.Append(")");
        }
      }
    }

    /// <summary>
    /// Only the true filter is defined here. The false value comes from
    /// BoolVirtualPropertyFilterBuilder.
    /// </summary>
    private class GuestFilterBuilder : BoolVirtualPropertyFilterBuilder
    {
      public GuestFilterBuilder()
        : base(null)
      {
      }

      /// <summary>
      /// This matches the well-known Guest account SID of the current domain. It matches nothing
      /// when the current domain is not on-premises.
      /// </summary>
      protected override void AddTrueValueFilter(ConvertCriteriaContext context, StringBuilder result)
      {
        ManagedDomain currentDomain = context.GetCurrentDomain();
        if (currentDomain == null)
        {
          result.Append("(!(objectClass=*))");
        }
        else
        {
          OnPremiseManagedDomain onPremiseCurrentDomain = currentDomain as OnPremiseManagedDomain;
          if (onPremiseCurrentDomain == null)
          {
            result.Append("(!(objectClass=*))");
          }
          else
          {
            // The SID is built from the well-known guest type and the domain's SecurityIdentifier.
            // The filter is a single objectSid term for that one account.
            Sid sid = new Sid(WellKnownSidType.AccountGuestSid, onPremiseCurrentDomain.SecurityIdentifier);
            result.Append(FilterBuilder.Create("objectSid", sid));
          }
        }
      }
    }

    /// <summary>
    /// All four constructor arguments go straight to DNAttributeFilterBuilder. The expansion below
    /// applies only when Direct is false.
    /// </summary>
    private class OnPremiseDNAttributeFilterBuilder : DNAttributeFilterBuilder
    {
      public OnPremiseDNAttributeFilterBuilder(string attributeName, bool direct, Func<string, string> propertyConverter, Func<string, ConvertCriteriaContext, string> valueConverter)
        : base(attributeName, direct, propertyConverter, valueConverter)
      {
      }

      /// <summary>
      /// For non-direct matching, a value from another domain of the same forest is expanded to the
      /// objects linked to it transitively in that domain. The original value is always kept as
      /// well. Values from other forests, from non-AD domains or from the current domain are not
      /// expanded.
      /// </summary>
      protected override void AddEqualOperatorFilter(string property, object[] values, LogicalOperator logicalOperator, bool addNegation, ContextObjectTypeInfo typeInfo, ConvertCriteriaContext context, StringBuilder result)
      {
        // Direct builders never expand, so their values are matched exactly as given.
        if (Direct)
        {
          base.AddEqualOperatorFilter(property, values, logicalOperator, addNegation, typeInfo, context, result);
          return;
        }
        // Without a current domain there is nothing to compare values against, so no value is
        // expanded.
        ManagedDomain currentDomain = context.GetCurrentDomain();
        if (currentDomain == null)
        {
          base.AddEqualOperatorFilter(property, values, logicalOperator, addNegation, typeInfo, context, result);
          return;
        }
        List<object> expandedValues = new List<object>();
        foreach (object value in values)
        {
          // The original value is added before its expansion, so expanding only ever adds values.
          expandedValues.Add(value);
          // Non-string values are copied through unexpanded and left to the base class.
          string valueString = value as string;
          if (valueString != null)
          {
            ManagedDomain valueDomain = context.GetObjectDomain(valueString);
            // Worked case: with the current domain A in forest F, a value in on-premises domain B
            // of forest F is expanded. A value in domain A, or in a domain of another forest, is
            // not.
            if (valueDomain != null && valueDomain.DirectoryType == DirectoryType.OnPremise && (!StringComparer.OrdinalIgnoreCase.Equals(valueDomain.Name, currentDomain.Name) && StringComparer.OrdinalIgnoreCase.Equals(valueDomain.ForestName, currentDomain.ForestName)))
              expandedValues.AddRange(ExpandValue(valueString, valueDomain, context));
          }
        }
        // Expanded DNs can repeat across values. The base class receives the whole array,
        // including any duplicates.
        base.AddEqualOperatorFilter(property, expandedValues.ToArray(), logicalOperator, addNegation, typeInfo, context, result);
      }

      /// <summary>
      /// This is virtual so subclasses can narrow the expansion search. MemberOfFilterBuilder
      /// limits it to groups.
      /// </summary>
      protected virtual string GetExpandValueFilter(string valueString)
      {
        // The 1.2.840.113556.1.4.1941 matching rule (in-chain) follows the link attribute
        // transitively.
        return FilterBuilder.CreateExtensible(AttributeName, "1.2.840.113556.1.4.1941", Transform.EscapeLdapFilterValue(valueString));
      }

      /// <summary>
      /// The search runs in the value's own domain, not the current one. Select is lazy, but
      /// AddRange in the caller enumerates it at once, so the search happens during expansion.
      /// </summary>
      private IEnumerable<string> ExpandValue(string valueString, ManagedDomain valueDomain, ConvertCriteriaContext context) {
        OnPremiseConvertCriteriaContext onPremiseContext = (OnPremiseConvertCriteriaContext) context;
        string searchFilter = GetExpandValueFilter(valueString);
        // "1.1" requests no attributes, because only the DN of each result is needed.
        return onPremiseContext.FindObjects(searchFilter, new string[] {"1.1"}, valueDomain).Select((searchResult => searchResult.AdsPath.DN));
        }
    }

    /// <summary>
    /// Nulls are passed for both converters, so DN values reach the matching code unchanged.
    /// </summary>
    private class AzureADValueAwareBackLinkDNAttributeFilterBuilder : OnPremiseDNAttributeFilterBuilder
    {
      public AzureADValueAwareBackLinkDNAttributeFilterBuilder(string attributeName, bool direct)
        : base(attributeName, direct, null, null)
      {
      }

      /// <summary>
      /// In the cloud directory a back-link value can exist for a synced object whose on-premises
      /// attribute is empty. For synced types, "empty" is therefore decided by querying each synced
      /// cloud domain instead of the on-premises attribute alone.
      /// </summary>
      protected override void AddEmptyOperatorFilter(string property, bool isEmpty, ContextObjectTypeInfo typeInfo, ConvertCriteriaContext context, StringBuilder result)
      {
        // When the criteria covers no synced type, the plain on-premises empty test is enough.
        IList<string> azureADSyncTypes = GetAzureADSyncTypes(typeInfo);
        if (azureADSyncTypes.Count == 0)
        {
          base.AddEmptyOperatorFilter(property, isEmpty, typeInfo, context, result);
        }
        else
        {
          OnPremiseConvertCriteriaContext onPremiseContext = (OnPremiseConvertCriteriaContext) context;
          // With no cloud domain synced to the current domain there is nothing to check in the
          // cloud, so the base filter is used.
          IList<AzureADManagedDomain> azureADDomains = onPremiseContext.GetAzureADDomainsSyncedWithCurrent();
          if (azureADDomains.Count == 0)
          {
            base.AddEmptyOperatorFilter(property, isEmpty, typeInfo, context, result);
          }
          else
          {
            // When the criteria covers more than one type, the types that are not synced keep the
            // plain attribute filter. The synced types are then OR-ed in with the GUID-based
            // result. The closing parenthesis for this branch is appended at the end of the
            // method.
            if (!typeInfo.IsForSingleType())
            {
              result.Append("(|");
              result.Append("(&");
              // With negation true, this term selects the types that are not synced. The plain
              // attribute test applies only to those.
              AddObjectTypesFilter(azureADSyncTypes, true, context, result);
              base.AddEmptyOperatorFilter(property, isEmpty, typeInfo, context, result);
              result.Append(")");
            }
            // This collects synced-type objects whose attribute is empty on premises. Only these
            // need checking against the cloud directory.
            StringBuilder nonEmptyAttributeFilter = new StringBuilder();
            nonEmptyAttributeFilter.Append("(&");
            nonEmptyAttributeFilter.Append(FilterBuilder.CreateAttributeDoesNotHaveValueFilter(AttributeName));
            AddObjectTypesFilter(azureADSyncTypes, false, context, nonEmptyAttributeFilter);
            nonEmptyAttributeFilter.Append(")");
            // The set starts as every synced-type object that is empty on premises. Cloud checks
            // then remove those that have a value, which leaves the truly empty objects.
            HashSet<Guid> objectGuidsWithNonEmptyAttribute = new HashSet<Guid>();
            // The on-premises search runs while the filter is being built. Results without a GUID
            // are skipped.
            foreach (AdmSearchResult objectProperties in onPremiseContext.FindObjects(nonEmptyAttributeFilter.ToString(), new string[] {"objectGuid"}))
            {
              Guid? objectGuid = objectProperties.GetObjectGuid();
              if (objectGuid.HasValue)
                objectGuidsWithNonEmptyAttribute.Add(objectGuid.Value);
            }
            // The loop stops early once no candidates remain, which avoids cloud searches that
            // cannot change the result.
            foreach (AzureADManagedDomain azureADDomain in azureADDomains)
            {
              if (objectGuidsWithNonEmptyAttribute.Count == 0)
                break;
              RemoveObjectsWithNonEmptyAttributeInAzureAD(objectGuidsWithNonEmptyAttribute, azureADDomain);
            }
            // If no candidate stays empty after the cloud check, nothing matches "empty" and
            // everything matches "not empty". A constant filter is emitted instead of an empty OR.
            if (objectGuidsWithNonEmptyAttribute.Count == 0)
            {
              result.Append(isEmpty ? "(!(objectClass=*))" : "(objectClass=*)");
            }
            else
            {
              // The surviving GUIDs are the objects that are truly empty. "Not empty" is therefore
              // the negation of that GUID list.
              if (!isEmpty)
                result.Append("(!");
              // Example: two surviving GUIDs with isEmpty false give
              // "(!(|(objectGuid=g1)(objectGuid=g2)))".
              result.Append(FilterBuilder.CombineWithOr("objectGuid", (ICollection<Guid>) objectGuidsWithNonEmptyAttribute));
              if (!isEmpty)
                result.Append(")");
            }
            // This closes the "(|" opened for the multi-type case above.
            if (!typeInfo.IsForSingleType())
              result.Append(")");
          }
        }
      }

      /// <summary>
      /// One searcher is built for the domain, and only its Criteria changes between batches.
      /// </summary>
      private void RemoveObjectsWithNonEmptyAttributeInAzureAD(HashSet<Guid> objectGuids, AzureADManagedDomain azureADDomain)
      {
        // The searcher loads only the first value of the attribute, through a range of 0 to 0. One
        // value is enough to prove the attribute is non-empty in the cloud directory.
        DirectorySearcher azureADSearcher = DirectorySearcherBuilder.Default(new AdsPath(azureADDomain.Name, azureADDomain.DefaultNamingContext)).PropertiesToLoad(new string[] {"onPremisesObjectGuid", AdsiHelper.BuildAttributeNameWithRange(AttributeName, 0, 0)}).SearchResultSourceFactory(AzureADSearchResultSourceFactory.CreateAllSyncedObjectVisible(azureADDomain)).Build();
        // Up to 1000 GUIDs go into a single criteria. Larger sets are split into batches of at
        // most 1000 OR-ed values. With 2500 GUIDs, for example, three searches run, with 1000,
        // 1000 and 500 values.
        if (objectGuids.Count <= 1000)
        {
          azureADSearcher.Criteria = Criteria.Criteria.Create("onPremisesObjectGuid", objectGuids, "*");
          RemoveObjectsWithNonEmptyAttributeInAzureAD(objectGuids, azureADSearcher);
        }
        else
        {
          // The GUIDs are copied into an array because the removal calls change objectGuids during
          // batching. Enumerating the set while it changes would throw.
          Guid[] objectGuidArray = objectGuids.ToArray();
          SimpleCriteriaItem azureADObjectGuidEqCriteriaItem = new SimpleCriteriaItem {
            Property = "onPremisesObjectGuid"
            , Operator = "eq"
            , ValueLogicalOperator = LogicalOperator.Or
          };
          int iObjectGuid = 0;
          while (iObjectGuid < objectGuidArray.Length)
          {
            // The same criteria item is reused, so its values are cleared before each batch is
            // filled.
            azureADObjectGuidEqCriteriaItem.Values.Clear();
            // iObjectGuid moves forward inside this loop, so each batch starts where the previous
            // one stopped. The outer while ends once every GUID has been added to some batch.
            for (int toIObjectGuid = Math.Min(iObjectGuid + 1000, objectGuidArray.Length); iObjectGuid < toIObjectGuid; ++iObjectGuid)
              azureADObjectGuidEqCriteriaItem.AddValue(objectGuidArray[iObjectGuid]);
            azureADSearcher.Criteria = new Criteria.Criteria().AddType("*", azureADObjectGuidEqCriteriaItem);
            RemoveObjectsWithNonEmptyAttributeInAzureAD(objectGuids, azureADSearcher);
          }
        }
      }

      /// <summary>
      /// This removes, in place, each on-premises GUID whose synced cloud object has a value for
      /// AttributeName. The GUIDs left over are objects whose attribute is empty in every synced
      /// cloud domain checked.
      /// </summary>
      private void RemoveObjectsWithNonEmptyAttributeInAzureAD(HashSet<Guid> objectGuids, DirectorySearcher searcher)
      {
        // Enumerating the searcher is what runs the cloud search.
        foreach (AdmSearchResult instance in searcher)
        {
          Guid? onPremisesObjectGuid = instance.GetGuidValue("onPremisesObjectGuid");

          // A GUID is removed only when the result has both an on-premises GUID and a value for
          // AttributeName. Removing a GUID that is no longer in the set does nothing.
          if (onPremisesObjectGuid != null &&
              instance.GetValue<string>(AttributeName) != null)
            objectGuids.Remove((Guid) onPremisesObjectGuid);
            }
        }

      /// <summary>
      /// A DN value that lives in a cloud domain hiding synced objects from the current domain
      /// cannot be matched by DN on premises. Such values are resolved to the on-premises GUIDs of
      /// the synced objects that reference them.
      /// </summary>
      protected override void AddEqualOperatorFilter(string property, object[] values, LogicalOperator logicalOperator, bool addNegation, ContextObjectTypeInfo typeInfo, ConvertCriteriaContext context, StringBuilder result)
      {
        // Without synced types in the criteria, DN values are matched only on premises.
        IList<string> azureADSyncTypes = GetAzureADSyncTypes(typeInfo);
        if (azureADSyncTypes.Count == 0)
        {
          base.AddEqualOperatorFilter(property, values, logicalOperator, addNegation, typeInfo, context, result);
        }
        else
        {
          ManagedDomain currentDomain = context.GetCurrentDomain();
          if (currentDomain == null)
          {
            base.AddEqualOperatorFilter(property, values, logicalOperator, addNegation, typeInfo, context, result);
          }
          else
          {
            List<object> onPremiseValues = new List<object>(values.Length);
            // The dictionary uses the DN comparer, so DNs that compare equal under DN rules count
            // as one cloud value.
            Dictionary<string, AzureADManagedDomain> azureADSyncedValues = new Dictionary<string, AzureADManagedDomain>(values.Length, Adaxes.Ldap.DN.StringComparer);
            foreach (object v in values)
            {
              string dnValue = v as string;
              if (dnValue == null)
                throw CreateInvalidCriteriaException(DirectoryStrings.InvalidDNValue, null);
              // A value whose domain is not known becomes null here, fails the cloud cast, and is
              // kept as an on-premises DN.
              ManagedDomain dnValueDomain = context.GetObjectDomain(dnValue);
              AzureADManagedDomain valueAzureADDomain = dnValueDomain as AzureADManagedDomain;
              // Values not in a cloud domain stay as DN matches. A cloud value from a domain that
              // does not hide objects from the current domain is dropped here. Duplicate DNs are
              // collected only once.
              if (valueAzureADDomain == null)
                onPremiseValues.Add(dnValue);
              else if (valueAzureADDomain.DomainsToHideSyncedObjectsFrom.Contains(currentDomain.Name) && !azureADSyncedValues.ContainsKey(dnValue))
                azureADSyncedValues.Add(dnValue, (AzureADManagedDomain) dnValueDomain);
            }
            // No cloud value needs resolving, so only the on-premises values are left to match.
            if (azureADSyncedValues.Count == 0)
            {
              // Every value was dropped, so the filter matches nothing. If negated, it matches
              // everything instead.
              if (onPremiseValues.Count == 0)
                OnPremiseCriteria2LdapFilterConverter.SimpleItemFilterBuilder.AddNoObjectFilter(addNegation, result);
              else
                base.AddEqualOperatorFilter(property, onPremiseValues.ToArray(), logicalOperator, addNegation, typeInfo, context, result);
            }
            else
            {
              // One set collects GUIDs across all cloud values and domains, so an object found
              // through several values is listed once.
              HashSet<Guid> azureADUsersGuids = new HashSet<Guid>();
              foreach (KeyValuePair<string, AzureADManagedDomain> azureADSyncedValue in azureADSyncedValues)
                AddSyncedObjectOnPremiseGuids(property, azureADSyncedValue.Key, azureADSyncedValue.Value, currentDomain.Name, azureADSyncTypes, azureADUsersGuids);
              // Cloud values that resolve to no GUIDs and no on-premises values at all leave
              // nothing to match.
              if (azureADUsersGuids.Count == 0 && onPremiseValues.Count == 0)
              {
                OnPremiseCriteria2LdapFilterConverter.SimpleItemFilterBuilder.AddNoObjectFilter(addNegation, result);
              }
              else
              {
                if (addNegation)
                  result.Append("(!");
                // The OR wrapper is added only when both halves are present. A single child needs
                // no combinator. Negation is applied once around the whole, so the base call is
                // passed false.
                bool useOr = onPremiseValues.Count != 0 && azureADUsersGuids.Count != 0;
                if (useOr)
                  result.Append("(|");
                if (onPremiseValues.Count != 0)
                  base.AddEqualOperatorFilter(property, onPremiseValues.ToArray(), logicalOperator, false, typeInfo, context, result);
                if (azureADUsersGuids.Count != 0)
                  result.Append(FilterBuilder.CombineWithOr("objectGuid", (ICollection<Guid>) azureADUsersGuids));
                if (useOr)
                  result.Append(")");
                if (addNegation)
                  result.Append(")");
              }
            }
          }
        }
      }

      /// <summary>
      /// Results are added to the caller's container. This method returns nothing and creates no
      /// set of its own.
      /// </summary>
      private static void AddSyncedObjectOnPremiseGuids(string property, string dnValue, AzureADManagedDomain domain, string onPremiseDomain, IList<string> objectTypes, HashSet<Guid> container)
      {
        // The cloud object must have an on-premises GUID, belong to the current on-premises domain
        // and reference the value DN through the property. Each type gets its own clone of the
        // item, so the types do not share one instance.
        CompoundCriteriaItem azureADCriteriaItem = new CompoundCriteriaItem {
          LogicalOperator = LogicalOperator.And
          , Items = {
                        (CriteriaItem) SimpleCriteriaItem.CreateEmpty("onPremisesObjectGuid", false), (CriteriaItem) SimpleCriteriaItem.CreateEqual("onPremisesDomainName", onPremiseDomain), (CriteriaItem) SimpleCriteriaItem.CreateEqual(property, dnValue)
                    }
        };
        // The criteria has one entry per synced type, each with its own clone of the compound
        // item.
        Criteria.Criteria criteria = new Criteria.Criteria();
        foreach (string objectType in objectTypes)
          criteria.AddType(objectType, azureADCriteriaItem.Clone());
        // The search starts at the cloud domain's default naming context and loads only
        // onPremisesObjectGuid.
        foreach (AdmSearchResult azureADObject in DirectorySearcherBuilder.Default(new AdsPath(domain.Name, domain.DefaultNamingContext)).Criteria(criteria).PropertiesToLoad(new string[] {"onPremisesObjectGuid"}).SearchResultSourceFactory(AzureADSearchResultSourceFactory.CreateAllSyncedObjectVisible(domain)).Build())
        {
          Guid? valueOnPremiseObjectGuid = azureADObject.GetGuidValue("onPremisesObjectGuid");
          if (valueOnPremiseObjectGuid.HasValue)
            container.Add(valueOnPremiseObjectGuid.Value);
        }
      }

      /// <summary>
      /// This returns only the synced types that the criteria's type info covers. It returns an
      /// empty array rather than null when none match.
      /// </summary>
      private static IList<string> GetAzureADSyncTypes(ContextObjectTypeInfo typeInfo)
      {
        // The list is created only when a type matches. The order of
        // AzureADConstants.AzureADSyncTypes is kept.
        List<string> azureADSyncTypes = (List<string>) null;
        foreach (string azureADSyncType in AzureADConstants.AzureADSyncTypes)
        {
          if (typeInfo.ForType(azureADSyncType))
          {
            if (azureADSyncTypes == null)
              azureADSyncTypes = new List<string>(AzureADConstants.AzureADSyncTypes.Length);
            azureADSyncTypes.Add(azureADSyncType);
          }
        }
        return (IList<string>) azureADSyncTypes
               ?? Array.Empty<string>();
      }

      /// <summary>
      /// A single type is emitted without an OR wrapper. Negation wraps the whole type filter.
      /// </summary>
      private static void AddObjectTypesFilter(IList<string> objectTypes, bool addNegation, ConvertCriteriaContext context, StringBuilder result)
      {
        // Example: types user and contact with negation give "(!(|<user filter><contact
        // filter>))".
        if (addNegation)
          result.Append("(!");
        if (objectTypes.Count > 1)
          result.Append("(|");
        foreach (string objectType in objectTypes)
          AddObjectTypeFilterCore(objectType, context, result);
        if (objectTypes.Count > 1)
          result.Append(")");
        if (!addNegation)
          return;
        result.Append(")");
      }
    }

    /// <summary>
    /// Passing false as the direct flag expands memberOf values from other domains of the forest
    /// transitively. The cloud-aware empty and equality handling is inherited.
    /// </summary>
    private class MemberOfFilterBuilder : AzureADValueAwareBackLinkDNAttributeFilterBuilder
    {
      public MemberOfFilterBuilder()
        : base("memberOf", false)
      {
      }

      /// <summary>
      /// Expansion of memberOf is limited to groups.
      /// </summary>
      protected override string GetExpandValueFilter(string valueString)
      {
        string searchFilter = base.GetExpandValueFilter(valueString);
        // Example result: "(&<in-chain memberOf term><group type filter>)", so only groups are
        // returned by the expansion search.
        return "(&" + searchFilter + FilterBuilder.CreateObjectTypeFilter("group") + ")";
      }
    }

    private class MemberFilterBuilder : OnPremiseDNAttributeFilterBuilder
    {
      /// <summary>
      /// ConvertValue is the value converter. The direct flag chooses between direct and transitive
      /// member matching.
      /// </summary>
      public MemberFilterBuilder(bool direct)
        : base("member", direct, null, new Func<string, ConvertCriteriaContext, string>(ConvertValue))
      {
      }

      /// <summary>
      /// A member from another forest is stored in the current domain as a foreign security
      /// principal. The value is therefore replaced by the DN of the FSP that has the same SID.
      /// Every lookup that fails leaves the value unchanged.
      /// </summary>
      private static string ConvertValue(string value, ConvertCriteriaContext context) {
        ManagedDomain currentDomain = context.GetCurrentDomain();
        if (currentDomain == null)
          return value;
        ManagedDomain valueDomain = context.GetObjectDomain(value);
        if (valueDomain == null)
          return value;
        // Members from the same forest are stored by their own DN, so they need no translation.
        if (StringComparer.OrdinalIgnoreCase.Equals(valueDomain.ForestName, currentDomain.ForestName))
          return value;
        // Only objectSid is read from the member object. Without a SID there is nothing to match
        // an FSP against.
        AdmSearchResult valueData = context.FindObject(value, new string[] {"objectSid"});
        if (valueData == null)
          return value;
        Sid valueSid = valueData.GetSidValue("objectSid");
        if (valueSid == null)
          return value;
        // The FSP is looked up in the current domain by SID with no extra attributes, because only
        // its DN is used.
        AdmSearchResult fspData = ((OnPremiseConvertCriteriaContext) context).GetFsp(currentDomain, valueSid, Array.Empty<string>());
        if (fspData == null)
          return value;
        return fspData.AdsPath.DN;
      }
    }

    private class DirectMemberOfFilterBuilder : AzureADValueAwareBackLinkDNAttributeFilterBuilder
    {
      private const int GlobalCatalogPort = 3268;
      /// <summary>
      /// These Win32 codes are turned into HRESULTs through ComHresult.FromWin32. That is how the
      /// catch clauses below recognise the global catalog failures they recover from.
      /// </summary>
      private const int ErrorDsUnavailable = 8207;
      private const int ErrorDsServerDown = 8250;

      public DirectMemberOfFilterBuilder()
              : base("memberOf", true)
      {
      }

      /// <summary>
      /// Direct membership in a domain-local group of another domain cannot be seen through the
      /// current domain's memberOf. Such groups are resolved to the GUIDs of their members, and
      /// those GUIDs are OR-ed with the normal filter.
      /// </summary>
      protected override void AddEqualOperatorFilter(string property, object[] values, LogicalOperator logicalOperator,
              bool addNegation, ContextObjectTypeInfo typeInfo, ConvertCriteriaContext context, StringBuilder result)
      {
        // A value that does not qualify contributes nothing to this list. Qualifying values yield
        // one group search result each.
        var localGroupsFromOtherDomains = GetLocalGroupsFromOtherDomains(values, context);
        if (localGroupsFromOtherDomains.Count == 0)
        {
          base.AddEqualOperatorFilter(property, values, logicalOperator, addNegation, typeInfo, context, result);
          return;
        }
        var members = GetSearchMembersForExplicitSearch(localGroupsFromOtherDomains, typeInfo, context);
        // When those groups have no members under the search base, the plain memberOf filter is
        // used.
        if (members.Count == 0)
        {
          base.AddEqualOperatorFilter(property, values, logicalOperator, addNegation, typeInfo, context, result);
          return;
        }
        // When every value is such a group, the memberOf filter is left out and only the GUID list
        // is emitted.
        if (localGroupsFromOtherDomains.Count == values.Length)
        {
          if (addNegation)
            result.Append("(!");
          result.Append(FilterBuilder.CombineWithOr("objectGuid", members));
          if (addNegation)
            result.Append(")");
          return;
        }
        if (addNegation)
          result.Append("(!");
        result.Append("(|");
        // The base filter receives all values, including the local groups, with negation false.
        // The outer "(!" handles negation once for the whole OR.
        base.AddEqualOperatorFilter(property, values, logicalOperator, false, typeInfo, context, result);
        result.Append(FilterBuilder.CombineWithOr("objectGuid", members));
        result.Append(")");
        if (addNegation)
          result.Append(")");
      }

      /// <summary>
      /// Only groups with groupType bit 4 (local) are kept, and only from operating AD domains
      /// other than the current one.
      /// </summary>
      private IList<AdmSearchResult> GetLocalGroupsFromOtherDomains(object[] values, ConvertCriteriaContext context)
      {
        var currentDomain = context.GetCurrentDomain();
        if (currentDomain == null)
          return Array.Empty<AdmSearchResult>();
        var result = new List<AdmSearchResult>(values.Length);
        foreach (object v in values)
        {
          string dnValue = v as string;
          if (dnValue == null)
            throw CreateInvalidCriteriaException(DirectoryStrings.InvalidDNValue, null);
          var dnValueDomain = context.GetObjectDomain(dnValue);
          // The value's domain must be resolvable, operating, on-premises and different from the
          // current domain. Values failing any test are ignored here and stay in the memberOf
          // filter.
          if (dnValueDomain != null
              && dnValueDomain.Status.IsOperating
              && dnValueDomain.DirectoryType == DirectoryType.OnPremise
              && !dnValueDomain.Name.Equals(currentDomain.Name, StringComparison.OrdinalIgnoreCase))
          {
            var groupData = context.FindObject(dnValue, new string[] {"groupType"});
            if (groupData != null)
            {
              var groupType = groupData.GetValue<int>("groupType");
              // Example: groupType -2147483644 has bit 4 set and is kept. -2147483646 does not and
              // is ignored.
              if ((groupType & 4) != 0)
                result.Add(groupData);
            }
          }
        }
        return result;
      }

      /// <summary>
      /// The domain tests are repeated per group before choosing the same-forest or the
      /// cross-forest path. The HashSet merges members found through several groups.
      /// </summary>
      private ICollection<Guid> GetSearchMembersForExplicitSearch(IList<AdmSearchResult> groups,
              ContextObjectTypeInfo typeInfo, ConvertCriteriaContext context)
      {
        var currentDomain = context.GetCurrentDomain();
        if (currentDomain == null)
          return Array.Empty<Guid>();
        HashSet<Guid> result = new HashSet<Guid>();
        foreach(var group in groups)
        {
          var groupDomain = context.GetObjectDomain(group.GetObjectDN());
          if (groupDomain != null && groupDomain.Status.IsOperating && groupDomain.DirectoryType == DirectoryType.OnPremise && !groupDomain.Name.Equals(currentDomain.Name, StringComparison.OrdinalIgnoreCase))
          {
            // A group in the same forest lists members by DN. A group in another forest lists them
            // through foreign security principals.
            if (groupDomain.ForestName.Equals(currentDomain.ForestName, StringComparison.OrdinalIgnoreCase))
              CollectCrossDomainMemberGuids(result, group, typeInfo, context);
            else
              CollectCrossForestMemberGuids(result, group, typeInfo, context);
          }
        }
        return result;
      }

      private void CollectCrossDomainMemberGuids(HashSet<Guid> container, AdmSearchResult group,
              ContextObjectTypeInfo typeInfo, ConvertCriteriaContext context)
      {
        // If the global catalog is unavailable or down, the member DNs are read from the group and
        // searched in the current domain. Other COM errors propagate.
        try
        {
          CollectCrossDomainMemberGuidsViaGC(container, group, typeInfo, context);
        }
        catch (COMException ex) when (ex.HResult == ComHresult.FromWin32(ErrorDsUnavailable) || ex.HResult == ComHresult.FromWin32(ErrorDsServerDown))
        {
          CollectCrossDomainMemberGuidsViaValues(container, group, typeInfo, context);
        }
      }

      private void CollectCrossDomainMemberGuidsViaGC(HashSet<Guid> container, AdmSearchResult group,
              ContextObjectTypeInfo typeInfo, ConvertCriteriaContext context)
      {
        var groupDomain = context.GetObjectDomain(group.GetObjectDN());
        if (groupDomain == null)
          return;
        var searchDnString = context.SearchBaseDN;
        var searchDn = new Adaxes.Ldap.DN(searchDnString);
        // The criteria keeps the requested object types and excludes foreignSecurityPrincipal
        // objects.
        var criteria = typeInfo.GetCriteria()
                .And(Criteria.Criteria.CreateNot("adm-SearchAttrObjectType", new[] { "foreignSecurityPrincipal" }, "*"), true);
        // Port 3268 is the global catalog. An attribute-scoped query on "member" returns the
        // group's members across domains.
        var results = DirectorySearcherBuilder.Default(new AdsPath(groupDomain.Name + ":" + GlobalCatalogPort, group.AdsPath.Path))
          .AttributeScope("member")
          .PropertiesToLoad(new[] {"objectGuid"})
          .Criteria(criteria)
          .Build();
        foreach (var member in results)
        {
          var objectGuid = member.GetObjectGuid();
          if (objectGuid.HasValue)
          {
            var memberDNstring = member.GetObjectDN();
            if (!string.IsNullOrEmpty(memberDNstring))
            {
              var memberDn = new Adaxes.Ldap.DN(memberDNstring);
              // Only members under the search base DN, or the base itself, are kept.
              if (memberDn.IsDescendantOf(searchDn) || memberDn.Equals(searchDn))
              {
                container.Add(objectGuid.Value);
              }
            }
          }
        }
      }

      private void CollectCrossDomainMemberGuidsViaValues(HashSet<Guid> container, AdmSearchResult group,
              ContextObjectTypeInfo typeInfo, ConvertCriteriaContext context)
      {
        var criteria = typeInfo.GetCriteria()
                .And(Criteria.Criteria.CreateNot("adm-SearchAttrObjectType", new[] { "foreignSecurityPrincipal" }, "*"), true);

        // This fallback reads the group's member DNs directly. A group without members adds
        // nothing.
        var values = context.GetPropertyValues<string>(group.AdsPath, "member");
        if (values.Length == 0)
          return;

        var valueItem = new SimpleCriteriaItem
        {
          Property = "distinguishedName",
          Operator = "eq",
          ValueLogicalOperator = LogicalOperator.Or
        };

        var searchDnString = context.SearchBaseDN;
        var searchDn = new Adaxes.Ldap.DN(searchDnString);
        foreach (var valueDn in values)
        {
          var valueDnDn = new Adaxes.Ldap.DN(valueDn);
          // The same search-base restriction as the global catalog path is applied, so both paths
          // keep the same members.
          if (valueDnDn.IsDescendantOf(searchDn) || valueDnDn.Equals(searchDn))
            valueItem.AddValue(valueDn);
        }
        if(valueItem.Values.Count == 0)
          return;

        // The members are searched in the current domain, under the search base, by DN.
        var groupDomain = context.GetCurrentDomain();
        if (groupDomain == null)
          return;
        // The DN OR is added for every type ("*") on top of the type criteria and the FSP
        // exclusion.
        criteria = criteria.And(new Criteria.Criteria(valueItem, "*"), true);

        var results = DirectorySearcherBuilder.Default(new AdsPath(groupDomain.Name, searchDnString))
          .PropertiesToLoad(new[] {"objectGuid"})
          .Criteria(criteria)
          .Build();

        foreach (var member in results)
        {
          var objectGuid = member.GetObjectGuid();
          if (objectGuid.HasValue)
          {
            container.Add(objectGuid.Value);
          }
        }
      }

      private void CollectCrossForestMemberGuids(HashSet<Guid> container, AdmSearchResult group,
              ContextObjectTypeInfo typeInfo, ConvertCriteriaContext context)
      {
        // A null searcher means no qualifying cross-forest member was found. Otherwise enumerating
        // it runs the current-domain search.
        var fsps = FindCrossForestMembers(group, typeInfo, context);
        if (fsps == null)
          return;
        foreach (var fsp in fsps)
        {
          var objectGuid = fsp.GetObjectGuid();
          if (objectGuid.HasValue)
          {
            container.Add(objectGuid.Value);
          }
        }
      }

      private DirectorySearcher FindCrossForestMembers(AdmSearchResult group,
              ContextObjectTypeInfo typeInfo, ConvertCriteriaContext context)
      {
        var groupDomain = context.GetObjectDomain(group.GetObjectDN());
        if (groupDomain == null)
          return null;
        // FSP members are found through the global catalog. If it is unavailable, the fallback
        // reads the member DNs whose leaf parses as a SID.
        var customServerPort = groupDomain.Name + ":" + GlobalCatalogPort;
        try
        {
          // The FSP search is scoped to the group's member attribute on the global catalog,
          // restricted to foreignSecurityPrincipal objects and loading objectSid.
          var fspSearcher = DirectorySearcherBuilder.Default(new AdsPath(customServerPort, group.AdsPath.Path))
            .AttributeScope("member")
            .PropertiesToLoad(new[] { "objectSid" })
            .Criteria(
              new Criteria.Criteria()
              .AddType("foreignSecurityPrincipal")
            )
            .Build();
          // The inner overload enumerates fspSearcher before returning, so a global catalog
          // failure during that search is still caught by this try.
          return FindCrossForestMembers(fspSearcher, typeInfo, context);

        }
        catch (COMException ex) when (ex.HResult == ComHresult.FromWin32(ErrorDsUnavailable) || ex.HResult == ComHresult.FromWin32(ErrorDsServerDown))
        {
          var values = context.GetPropertyValues<string>(group.AdsPath, "member");
          if (values.Length == 0)
            return null;

          var valueItem = new SimpleCriteriaItem
          {
            Property = "distinguishedName",
            Operator = "eq",
            ValueLogicalOperator = LogicalOperator.Or
          };
          foreach (var valueDn in values)
          {
            var valueDnDn = new Adaxes.Ldap.DN(valueDn);
            // Only member DNs whose leaf value parses as a SID are kept, because those name FSPs.
            if (Sid.TryParse(valueDnDn.Leaf.Value, out var _))
              valueItem.AddValue(valueDn);
          }
          if (valueItem.Values.Count == 0)
            return null;

          // The fallback searches the group's domain for FSPs whose DN is one of the kept member
          // values.
          var fspSearcher = DirectorySearcherBuilder.Default(groupDomain)
            .Criteria(
              new Criteria.Criteria(valueItem, "foreignSecurityPrincipal")
            )
            .AddPropertiesToLoad(new[] { "objectSid" })
            .Build();
          return FindCrossForestMembers(fspSearcher, typeInfo, context);
        }
      }

      /// <summary>
      /// Only FSPs whose SID belongs to the current domain are kept. Their SIDs are then matched
      /// against objectSid in the current domain to find the real members. This returns null when
      /// nothing qualifies.
      /// </summary>
      private DirectorySearcher FindCrossForestMembers(DirectorySearcher sidSearcher, ContextObjectTypeInfo typeInfo, ConvertCriteriaContext context)
      {
        var searchDomain = context.GetCurrentDomain();
        if (searchDomain == null)
          return null;

        var criteriaItem = new SimpleCriteriaItem
        {
          Property = "objectSid",
          Operator = "eq",
          ValueLogicalOperator = LogicalOperator.Or
        };
        // Enumerating sidSearcher runs the FSP search.
        foreach (var fsp in sidSearcher)
        {
          var fspSid = fsp.GetSidValue("objectSid");
          if (fspSid == null)
            continue;
          // SIDs without an account domain part are skipped.
          var fspAccountDomainSid = fspSid.AccountDomainSid;
          if (fspAccountDomainSid == null)
            continue;
          if (fspAccountDomainSid.Equals(searchDomain.SecurityIdentifier))
            criteriaItem.AddValue(fspSid.GetBinaryForm());
        }
        if (criteriaItem.Values.Count == 0)
          return null;

        Criteria.Criteria criteria = new Criteria.Criteria(criteriaItem, "*");
        // The SID criteria is combined with the requested type criteria.
        criteria = criteria.And(typeInfo.GetCriteria(), true);

        // The searcher is returned unrun, and the caller's enumeration runs it from the search
        // base in the current domain.
        return DirectorySearcherBuilder.Default(new AdsPath(searchDomain.Name, context.SearchBaseDN))
          .PropertiesToLoad(new[] { "objectGuid" })
          .Criteria(criteria)
          .Build();
      }
    }

        private class SystemFlagsAttributeFilterBuilder : BitPropertyFilterBuilder
    {
      /// <summary>
      /// systemFlags is passed with invertValue false, and the flag is the bit that the deny-delete
      /// or deny-move property tests.
      /// </summary>
      public SystemFlagsAttributeFilterBuilder(int flag)
        : base("systemFlags", flag, false)
      {
      }

      /// <summary>
      /// False is the negation of the true filter, so objects without systemFlags match false.
      /// </summary>
      protected override void AddFalseValueFilterCore(StringBuilder result)
      {
        result.Append("(!");
        // The base true filter is reused inside the negation, so the two values always stay exact
        // complements.
        AddTrueValueFilterCore(result);
        result.Append(")");
      }
    }

    private class ObjectGuidFilterBuilder : SimpleItemFilterBuilder
    {
      public ObjectGuidFilterBuilder()
              : base(null)
      {
      }

      protected override void AddEqualOperatorFilter(SimpleCriteriaItem item, ConvertCriteriaContext context, StringBuilder result)
      {
        // For the Backend directory type, GUIDs are matched by the backend handler. An equality or
        // inequality without any valid GUID is rejected.
        if (context.DirectoryType != DirectoryType.None)
        {
          base.AddEqualOperatorFilter(item, context, result);
                }
        else
        {
          // Values are read through GetItemValues. Without any, the criteria is rejected as an
          // invalid GUID.
          IList<string> valueFilters = GetItemValues(item, null, context);
          if (valueFilters.Count == 0)
            throw CreateInvalidCriteriaException(DirectoryStrings.InvalidGuid, null);
          // BuildEqualSearchFilter gets false for equality here and true in the not-equal case.
          ObjectGuidBackendHandler.BuildEqualSearchFilter(valueFilters, false, result);
                }
            }

      protected override void AddNotEqualOperatorFilter(SimpleCriteriaItem item, ConvertCriteriaContext context, StringBuilder result) {
        if (context.DirectoryType != DirectoryType.None)
        {
          base.AddNotEqualOperatorFilter(item, context, result);
                }
        else
        {
          IList<string> valueFilters = GetItemValues(item, null, context);
          if (valueFilters.Count == 0)
            throw CreateInvalidCriteriaException(DirectoryStrings.InvalidGuid, null);
          ObjectGuidBackendHandler.BuildEqualSearchFilter(valueFilters, true, result);
                }
            }
        }
        }
    }
