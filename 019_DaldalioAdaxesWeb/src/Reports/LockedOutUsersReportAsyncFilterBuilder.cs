/*
 * Produces an LDAP filter matching user accounts that are locked out, built on the thread pool
 * through the base class's begin/end pair. For an all-domains search it visits every managed
 * domain, collects the objectGuid of each locked user, and ORs them into one filter. For a single
 * domain it does the same when the domain's Mode is 4 or above, but returns a lockoutTime-window
 * filter directly for lower modes. Mode 4 and above is judged by the ADS_UF_LOCKOUT bit of
 * msDS-User-Account-Control-Computed; lower modes by lockoutTime and the domain's lockout
 * duration.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.DataTypes;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Interop.Adsi.Utils;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Utils;

namespace Daldalio.Adaxes.Web.Reports {

  /// <summary>
  /// Locked out users report LDAP filter builder.
  /// </summary>
  public class LockedOutUsersReportAsyncFilterBuilder : ReportAsyncFilterBuilder {

    /// <summary>
    /// Initializes a new instance of the 
    /// <see cref="LockedOutUsersReportAsyncFilterBuilder"/> class.
    /// </summary>
    /// <param name="baseObjectPath">
    /// Path to the base object where the search will be carried out.
    /// </param>
    /// <param name="context">
    /// WEB context.
    /// </param>
    public LockedOutUsersReportAsyncFilterBuilder(string baseObjectPath, IHttpContext context)
      : base(baseObjectPath, context) {
    }

    /// <summary>
    /// Begin building filter.
    /// </summary>
    protected override void BuildSearchFilterAsync() {
      // Any exception thrown here is caught by the base class's thread-pool wrapper, which
      // completes CurrentAsyncResult with that exception instead of a filter.
      string filter = BuildSearchFilter();
      CurrentAsyncResult.SetAsCompleted(filter, false);
    }

    private string BuildSearchFilter() {
      var userGuids = new List<byte[]>();
      var cache = new ManagedDomainCache(Context);

      // A null or empty path, or the directory root path, counts as all domains; every domain
      // returned is searched whatever its status.
      if (IsSearchPerformedInAllDomains) {
        var domains = cache.GetDomains(true);

        foreach (var domain in domains) {
          AddLockedUserGuids(domain, userGuids);
        }
      } else {
        // If no domain name comes from the path, or the domain is not operating, userGuids stays
        // empty and the method ends with the match-nothing filter.
        string domainName = AdsiHelper.GetObjectDomain(BaseObjectPath);

        if (!string.IsNullOrEmpty(domainName)) {
          var domain = cache.GetDomain(domainName);
          if (domain.Status == ADM_MANAGEDDOMAINSTATUS_ENUM.ADM_MANAGEDDOMAINSTATUS_OPERATING) {
            // This early return means a lower-Mode single domain yields a lockoutTime filter, not
            // a GUID list.
            return BuildSearchFilterForDomain(domain);
          }
        }
      }

      return BuildSearchFilterFromObjectGuids(userGuids);
    }

    private static string BuildSearchFilterFromObjectGuids(IList<byte[]> objectGuids) {
      // With no GUIDs, the negation of (objectClass=*) matches no object, so the report is empty
      // rather than unfiltered.
      if (objectGuids.Count == 0) {
        return FilterBuilder.CreateNegation("(objectClass=*)");
      }
      return FilterBuilder.CombineWithOr("objectGuid", (ICollection<byte[]>)objectGuids);
    }

    private void AddLockedUserGuids(ManagedDomain managedDomain, List<byte[]> lockedUserGuids) {
      // Binds to the domain's default naming context with ADS_NO_AUTHENTICATION; it is the search
      // root and, for lower modes, the source of lockoutDuration.
      var domainContext = new AdsPath(managedDomain.Name, managedDomain.DefaultNamingContext);
      var defaultNC = AdmObjectFactory.GetObject<IAdmTop>(domainContext, Context, ADS_AUTHENTICATION_ENUM.ADS_NO_AUTHENTICATION);

      if ((int)managedDomain.Mode >= 4) {
        AddLockedUserGuidsFor2008Domain(defaultNC, lockedUserGuids);
      } else {
        AddLockedUserGuidsForPre2008Domain(defaultNC, lockedUserGuids);
      }
    }

    private static void AddLockedUserGuidsFor2008Domain(IAdmTop defaultNC, List<byte[]> lockedUserGuids) {
      var searcher = new DirectoryObjectSearcher(defaultNC);
      searcher.CacheResults = false;
      searcher.PageSize = 100;
      searcher.ReferralChasing = ADS_CHASE_REFERRALS_ENUM.ADS_CHASE_REFERRALS_NEVER;
      // The lockoutTime condition only narrows candidates; a user is added only when the computed
      // lockout bit below is set.
      searcher.SearchFilter = FilterBuilder.CreateGreater("lockoutTime", 1);
      searcher.SearchScope = ADS_SCOPEENUM.ADS_SCOPE_SUBTREE;
      // Results lacking either loaded attribute are skipped.
      searcher.SetPropertiesToLoad(new string[] { "objectGuid", "msDS-User-Account-Control-Computed" });

      foreach (var result in searcher.ExecuteSearch()) {
        if (result.Contains("objectGuid") &&
              result.Contains("msDS-User-Account-Control-Computed")) {
          var userAccountControlComputed = result.GetPropertyValue<int>(
            "msDS-User-Account-Control-Computed");
          if ((userAccountControlComputed & (int)Daldalio.Adaxes.Interop.Adsi.PersistentObjects.ADS_USER_FLAG_ENUM.ADS_UF_LOCKOUT) != 0) {
            lockedUserGuids.Add(result.GetPropertyValue<byte[]>("objectGuid"));
          }
        }
      }
    }

    /// <summary>
    /// Runs the same lockoutTime-window filter the single-domain path returns, but collects GUIDs
    /// so several domains can be merged into one filter.
    /// </summary>
    private void AddLockedUserGuidsForPre2008Domain(IAdmTop defaultNC, List<byte[]> lockedUserGuids) {
      string filter = BuildSearchFilterForPre2008Domain(defaultNC);
      var searcher = new DirectoryObjectSearcher(defaultNC);
      searcher.CacheResults = false;
      searcher.PageSize = 100;
      searcher.ReferralChasing = ADS_CHASE_REFERRALS_ENUM.ADS_CHASE_REFERRALS_NEVER;
      searcher.SearchFilter = filter;
      searcher.SearchScope = ADS_SCOPEENUM.ADS_SCOPE_SUBTREE;
      searcher.SetPropertiesToLoad(new string[] { "objectGuid" });

      foreach (var result in searcher.ExecuteSearch()) {
        if (result.Contains("objectGuid")) {
          lockedUserGuids.Add(result.GetPropertyValue<byte[]>("objectGuid"));
        }
      }
    }

    private string BuildSearchFilterForDomain(Common.ManagedDomain managedDomain) {
      var domainContext = new AdsPath(managedDomain.Name, managedDomain.DefaultNamingContext);
      var defaultNC = AdmObjectFactory.GetObject<IAdmTop>(domainContext, Context, ADS_AUTHENTICATION_ENUM.ADS_NO_AUTHENTICATION);

      if ((int)managedDomain.Mode >= 4) {
        return BuildSearchFilterFor2008Domain(defaultNC);
      }
      return BuildSearchFilterForPre2008Domain(defaultNC);
    }

    private static string BuildSearchFilterFor2008Domain(IAdmTop defaultNC) {
      var userGuids = new List<byte[]>();
      AddLockedUserGuidsFor2008Domain(defaultNC, userGuids);
      return BuildSearchFilterFromObjectGuids(userGuids);
    }

    /// <summary>
    /// Example: with a 30-minute duration at 12:00 UTC the cutoff is 11:30 UTC, so a lockout
    /// stamped 11:45 matches and one stamped 11:15 does not. A null duration adds no cutoff, so any
    /// present, nonzero lockoutTime matches.
    /// </summary>
    private string BuildSearchFilterForPre2008Domain(IAdmTop defaultNC) {
      TimeSpan? domainLockoutDuration = GetDomainLockoutDuration(defaultNC);
      var filterBuilder = new StringBuilder("(&");

      filterBuilder.Append(FilterBuilder.Create("objectCategory", "person"));
      filterBuilder.Append(FilterBuilder.Create("objectClass", "user"));

      filterBuilder.Append(FilterBuilder.CreateBitAndMatch("sAMAccountType", 805306368));

      // These two terms together require lockoutTime to be present and not zero.
      filterBuilder.Append("(" + "lockoutTime" + "=*)");
      filterBuilder.Append("(!(" + "lockoutTime" + "=0))");

      if (domainLockoutDuration != null) {
        // lockoutTime holds file times, so the cutoff is converted with ToFileTimeUtc and written
        // in invariant digits.
        DateTime lockoutTime = DateTime.UtcNow.Add(-domainLockoutDuration.Value);
        long lockoutTimeFileTime = lockoutTime.ToFileTimeUtc();

        filterBuilder.Append("(" + "lockoutTime" + ">=" +
          lockoutTimeFileTime.ToString(CultureInfo.InvariantCulture) + ")");
      }

      filterBuilder.Append(")");

      return filterBuilder.ToString();
    }

    /// <summary>
    /// Returns the lockout duration, or null when lockout is off. It first asks the nearest service
    /// for the policy that would apply to a new child named FakeUser under the naming context; a
    /// negative LockoutDurationSec means null. Any exception there falls back to the
    /// lockoutDuration attribute.
    /// </summary>
    private TimeSpan? GetDomainLockoutDuration(IAdmTop defaultNC) {
      try {
        IAdmService service = AdaxesServiceFactory.Instance.GetNearestService(Context);
        var roAdmConfiguration = (IAdmPasswordOps)service.GetBackendRootDse(Context);
        roAdmConfiguration.PingIAdmPasswordOps();

        var userPath = new AdsPath(((IADs)defaultNC).ADsPath)
          .CreateChildPath("CN=" + "FakeUser");
        var passwordPolicy = (IAdmPasswordPolicyInfo2)roAdmConfiguration.GetPasswordPolicyInfoForNewUser(userPath.ToString(), "FakeUser");
        if (passwordPolicy.LockoutDurationSec < 0) {
          return null; // locking out users disabled in domain
        }
        return TimeSpan.FromSeconds(passwordPolicy.LockoutDurationSec);
      } catch (Exception) {
        // fall back to reading 'lockoutDuration' from the domain NC
      }

      IADsLargeInteger duration;
      try {
        duration = (IADsLargeInteger)((IADs)defaultNC).Get("lockoutDuration");
      } catch (System.Runtime.InteropServices.COMException exc) { // if not found
        // A missing attribute gives TimeSpan.Zero; any other COM error propagates.
        if (exc.ErrorCode == PropertyNotFoundErrorCode) {
          return TimeSpan.Zero;
        }
        throw;
      }

      // The value is a tick count: the unspecified sentinel gives Zero, long.MinValue gives null,
      // and any other value is made positive, e.g. -18000000000 becomes 30 minutes.
      long value = AdsLargeInteger.ToInt64(duration);
      if (AdsLargeInteger.IsUnspecified(value)) {
        return TimeSpan.Zero;
      }
      if (value == long.MinValue) {
        return null; // no lockout
      }
      return new TimeSpan(Math.Abs(value));
    }

    private const int PropertyNotFoundErrorCode = unchecked((int)0x8000500D);
  }
}
