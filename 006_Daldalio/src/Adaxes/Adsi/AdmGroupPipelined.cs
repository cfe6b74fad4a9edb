/*
 * A COM-visible pipelined group that implements IAdmGroup2 mostly by passing itself to
 * AdmGroupHelper, so reads and writes go through this object's own Get, Put and Compare.
 * IsGroupMembershipUpdating is the one member that passes NonPipelinedObject instead.
 * IsEntryEssential is overridden so that a pending "member" change counts only if it would alter
 * membership. IsValueInMembersAttribute works out the form in which a member value would be stored
 * before comparing it: a foreign security principal DN for another forest, the DN for another
 * domain in the same forest, and the raw value otherwise. An unknown answer (null) is always
 * treated as essential.
 */
namespace Daldalio.Adaxes.Adsi {
  using Daldalio.Adaxes.Interop.Adsi;
  using Daldalio.Adaxes.Interop.Adsi.Cache;
  using Daldalio.Adaxes.Interop.Adsi.Exchange;
  using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
  using Daldalio.Adaxes.Adsi.Exchange;
  using Daldalio.Adaxes.Adsi.Utils;
  using Daldalio.Adaxes.Directory;
  using Daldalio.Adaxes.Directory.Configuration;
  using Daldalio.Adaxes.Ldap;
  using System.Runtime.InteropServices;
  using System;
  using Daldalio.Adaxes.Interop.Adsi.BusinessUnits;
  using Daldalio.Adaxes.Interop.Adsi.ScheduledTasks;

  [ComVisible(true)]
  public partial class AdmGroupPipelined
    : AdmContainerPipelined,
      IAdmGroup2 {
    //  IAdmGroup2

    public AdmGroupPipelined(AdmGroup nonPipelinedObject) : base(nonPipelinedObject) {
    }

    /// <summary>
    /// Reads all values of "adm-DirectMembersGuid" through GetEx.
    /// </summary>
    public object DirectMembers {
      get { return GetEx("adm-DirectMembersGuid"); }
    }

    public object AllMembers {
      get { return GetEx("adm-MembersGuid"); }
    }

    public string Description {
      get { return (string) Get("description"); }
      set { Put("description", value); }
    }

    /// <summary>
    /// Returns a member collection built over this object's "member" attribute.
    /// </summary>
    public IADsMembers Members() {
      return new AdsMembers(this, "member");
    }

    public Boolean IsMember(string member) {
      return AdmGroupHelper.IsMember(this, member);
    }

    public void Add(string newObject) {
      AdmGroupHelper.AddMember(this, newObject);
    }

    public void Remove(string objectToRemove) {
      AdmGroupHelper.RemoveMember(this, objectToRemove);
    }

    public ADM_GROUPMEMBERSHIPTYPE_ENUM MembershipType
    {
        // The cast selects the IAdmObject overload of GetMembershipType.
        get => AdmGroupHelper.GetMembershipType((IAdmObject)this);
        set => AdmGroupHelper.SetMembershipType(this, value);
    }

    public IAdmBusinessUnitMembershipRules MembershipRules
    {
        get => AdmGroupHelper.GetMembershipRules(this);
        set => AdmGroupHelper.SetMembershipRules(this, value);
    }

    public IAdmRecurrencePattern MembershipUpdateSchedule
    {
        get => AdmGroupHelper.GetMembershipUpdateSchedule(this);
        set => AdmGroupHelper.SetMembershipUpdateSchedule(this, value);
    }

    public DateTime MembershipLastUpdateDateUtc => AdmGroupHelper.GetMembershipLastUpdateDateUtc(this);

    public TimeSpan MembershipLastUpdateDuration => AdmGroupHelper.GetMembershipLastUpdateDuration(this);

    public IAdmUpdateGroupMembersStatus UpdateStatus => AdmGroupHelper.GetUpdateMembershipStatus(this);

    /// <summary>
    /// This call passes NonPipelinedObject, not this.
    /// </summary>
    public Boolean IsGroupMembershipUpdating() => AdmGroupHelper.IsGroupMembershipUpdating(NonPipelinedObject);

    public void UpdateMembershipNow() => AdmGroupHelper.UpdateMembershipNow(this);

    public void PingIAdmGroup2() {}  //  Just marker method

    /// <summary>
    /// Only "member", matched case-insensitively, gets the membership-aware check. Every other
    /// attribute uses the base rule.
    /// </summary>
    internal override bool IsEntryEssential(AdsPropertyEntry entry, AdsPropertyEntry entryFromDirectory, int? mask) {
      if (StringComparer.OrdinalIgnoreCase.Equals(entry.Name, "member")) {
        return IsMemberModificationEssential(entry);
      }
      return base.IsEntryEssential(entry, entryFromDirectory, mask);
    }

    private bool IsMemberModificationEssential(AdsPropertyEntry entry) {
      var values = entry.ExtractRawValues<object>(false);

      if (entry.ControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_APPEND) {
        //  Adding is essential unless every value is already a member
        foreach (var value in values) {
          var isMember = IsValueInMembersAttribute(value);
          // Both false and null (unknown) make the append essential. Example: appending A (already
          // a member) and B (not a member) gives false for B, so the result is true.
          if (isMember != true) {
            return true;
          }
        }
        return false;
      }

      if (entry.ControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_DELETE) {
        //  Removing is essential unless no value is a member
        foreach (var value in values) {
          var isMember = IsValueInMembersAttribute(value);
          // Both true and null make the delete essential. The delete is skipped only when every
          // value is known not to be a member.
          if (isMember != false) {
            return true;
          }
        }
        return false;
      }

      // Any other control code is always treated as essential.
      return true;
    }

    private bool? IsValueInMembersAttribute(object value) {
      var member = value as string;
      // Non-string values cannot be resolved, so they return null and count as essential.
      if (member == null) {
        return null;
      }

      try {
        var groupDomain = ManagedDomainServices.GetManagedDomainFor((IAdmObject)this);
        // If the group's managed domain is unknown, the raw value is compared as given.
        if (groupDomain == null) {
          return Compare("member", member);
        }

        var memberPath = new AdsPath((string)null, member);
        var memberDomain = ManagedDomainServices.GetManagedDomainFor(memberPath, false);
        if (memberDomain == null) {
          // If the member's domain cannot be found, the result is unknown rather than false.
          return null;
        }

        // Only on-premises groups get forest and domain translation. Other directory types fall
        // through to the raw compare at the end.
        if (groupDomain.DirectoryType == DirectoryType.OnPremise) {
          if (!StringComparer.OrdinalIgnoreCase.Equals(memberDomain.ForestName, groupDomain.ForestName)) {
            //  Members from another forest are stored as foreign security principals
            var memberSid = GetObjectSid(memberPath);
            var partitionDN = AdsiHelper.GetObjectPartitionDN(ObjectInfo.DN);
            // Binds to the container identified by a well-known GUID in the group's partition, on
            // the group's server, to get its DN.
            var containerPath = new AdsPath(
              "Adaxes",
              ObjectInfo.Path.Server,
              new WellKnownGuid("22b70c67d56e4efb91e9300fca3dc1aa", partitionDN.ToString()));
            var foreignPrincipalDN = new DN(AdmObjectBinder.BindToObject(containerPath, null, false, null).ObjectInfo.DN);
            // The stored DN becomes "CN=<member SID>," followed by that container's DN.
            foreignPrincipalDN.AddLeaf(new Rdn("cn", memberSid.ToString()));
            return Compare("member", foreignPrincipalDN.ToString());
          }

          if (!StringComparer.OrdinalIgnoreCase.Equals(memberDomain.Name, groupDomain.Name)) {
            // For another domain in the same forest, a DN path is compared as it is. Other path
            // forms are bound to obtain the DN.
            if (memberPath.PathType == AdsPathType.DN) {
              return Compare("member", memberPath.DN);
            }
            var memberObject = AdmObjectBinder.BindToObject(memberPath, null, false, null);
            return Compare("member", memberObject.ObjectInfo.DN.ToString());
          }

          // A member in the same domain is compared with its raw value.
          return Compare("member", member);
        }
      } catch (Exception) {
        // Any failure while resolving leaves the answer unknown, which makes the change essential.
        return null;
      }

      return Compare("member", member);
    }

    /// <summary>
    /// A SID path needs no directory lookup. Any other path is bound, and its objectSid is read.
    /// </summary>
    private static Sid GetObjectSid(AdsPath adsPath) {
      if (adsPath.PathType == AdsPathType.Sid) {
        return adsPath.Sid;
      }
      var admObject = AdmObjectBinder.BindToObject(adsPath, null, false, null);
      return AdsiHelper.GetSidAttributeValue(admObject, "objectSid", false);
    }
  }
}
