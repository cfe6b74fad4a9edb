/*
 * Builds an LDAP filter for users whose password expiry falls inside a report window, leaving the
 * window itself to subclasses through BuildPasswordExpireFilter and
 * IsPasswordExpireDateWithinReportLimit. For domains with Mode 4 or above it loads
 * msDS-UserPasswordExpiryTimeComputed for every matching user, keeps the GUIDs that pass the
 * subclass's date test, and ORs them into a filter capped at sizeLimit. For lower modes it reads
 * maxPwdAge from the domain and lets the subclass turn it into a pwdLastSet range. The work runs
 * on the thread pool through the base class's begin/end pair.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.DataTypes;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Resources;
using Daldalio.Adaxes.Web.Utils;

namespace Daldalio.Adaxes.Web.Reports {

  /// <summary>
  /// Password expires users LDAP filter builder.
  /// </summary>
  public abstract class PasswordExpiresUsersAsyncFilterBuilder : ReportAsyncFilterBuilder {

    /// <summary>
    /// Initializes a new instance of the 
    /// <see cref="PasswordExpiresUsersAsyncFilterBuilder"/> class.
    /// </summary>
    /// <param name="baseObjectPath">
    /// LDAP path to the object in the directory tree.
    /// </param>
    /// <param name="context">
    /// WEB context.
    /// </param>
    /// <param name="sizeLimit">
    /// Search size limit.
    /// </param>
    protected PasswordExpiresUsersAsyncFilterBuilder(string baseObjectPath, IHttpContext context, int sizeLimit) :
      base(baseObjectPath, context) {
      // Used only by BuildUsersGuidFilter to cap the number of objectGuid terms; the pwdLastSet
      // filter returned for a single lower-Mode domain is not capped.
      this.sizeLimit = sizeLimit;
    }

    /// <summary>
    /// Builds password expire report LDAP filter.
    /// </summary>
    /// <param name="passwordMaxAge">
    /// Domain policy MaxPasswordAge.
    /// </param>
    /// <returns>
    /// Password expire LDAP filter.
    /// </returns>
    protected abstract string BuildPasswordExpireFilter(TimeSpan passwordMaxAge);

    /// <summary>
    /// Checks whether the user's password expires within the report limit. For example, if
    /// users whose passwords expire within the next 2 days are to be reported, then any
    /// user with password expire date less that 2 days from now will be included in the
    /// report.
    /// </summary>
    /// <param name="userPasswordExpireDate">
    /// User password expire date.
    /// </param>
    /// <returns>
    /// True when the user's password expires within the report limit.
    /// </returns>
    protected abstract bool IsPasswordExpireDateWithinReportLimit(DateTime userPasswordExpireDate);

    /// <summary>
    /// Begin building filter.
    /// </summary>
    protected override void BuildSearchFilterAsync() {
      // Exceptions thrown here are caught by the base class wrapper and completed onto
      // CurrentAsyncResult.
      string filter = BuildSearchFilter();
      CurrentAsyncResult.SetAsCompleted(filter, false);
    }

    /// <summary>
    /// Builds LDAP filter for search.
    /// </summary>
    /// <returns>
    /// LDAP filter.
    /// </returns>
    protected virtual string BuildSearchFilter() {
      // Only a null or empty path takes the all-domains branch; GUIDs from every domain are merged
      // before the cap is applied.
      if (string.IsNullOrEmpty(BaseObjectPath)) {
        var cache = new ManagedDomainCache(Context);
        var domains = cache.GetDomains(true);
        var guids = new List<byte[]>();
        foreach (var domain in domains) {
          // Mode 4 or above tests users one by one on the computed expiry; lower modes run the
          // maxPwdAge-based pwdLastSet filter and keep every match.
          if ((int)domain.Mode >= 4) {
            guids.AddRange(GetPasswordExpiredUserGuids(domain, Context));
          } else {
            guids.AddRange(GetPwdExpiredUserGuidsForDefaultDomainPolicy(domain, Context));
          }
        }

        return BuildUsersGuidFilter(guids);
      } else {
        var path = new AdsPath(BaseObjectPath);
        var dn = new DN(path.DN);
        // The domain name comes from the base object's DN and is looked up in the managed-domain
        // cache.
        string domain = Transform.ExtractDomainNameFromDN(dn);
        var cache = new ManagedDomainCache(Context);
        var activeDomain = cache.GetDomain(domain);

        if ((int)activeDomain.Mode >= 4) {
          var guids = new List<byte[]>();
          // This search is rooted at the base object itself, not at the domain root.
          guids.AddRange(GetPasswordExpiredUserGuids(path, Context));
          return BuildUsersGuidFilter(guids);
        }

        return BuildDefaultDomainPolicyPwdExpiredUserFilter(activeDomain, Context);
      }
    }

    private string BuildUsersGuidFilter(List<byte[]> userGuids) {
      var filter = new StringBuilder();

      // Example: sizeLimit 3 with 5 GUIDs appends indexes 2, 1, 0 in that order and drops entries
      // 3 and 4. A sizeLimit of 0 or less, or no GUIDs, yields the match-nothing negation of
      // (objectClass=*).
      int resultSize = Math.Min(sizeLimit, userGuids.Count);
      if (resultSize > 0) {
        filter.Append("(|");
        for (int i = resultSize - 1; i >= 0; i--) {
          filter.Append(FilterBuilder.Create("objectGuid", userGuids[i]));
        }
        filter.Append(")");
      } else {
        filter.Append(FilterBuilder.CreateNegation("(objectClass=*)"));
      }

      return filter.ToString();
    }

    private string BuildDefaultDomainPolicyPwdExpiredUserFilter(
      ManagedDomain managedDomain, IHttpContext context) {
      var memberMaxPwdAge = GetDefaultDomainPolicyMaxPwdAge(managedDomain, context);

      // A maxPwdAge of long.MinValue yields a filter that matches no object.
      if (memberMaxPwdAge == long.MinValue) {
        return FilterBuilder.CreateNegation("(objectClass=*)");
      }


      // maxPwdAge is a negative tick count; Math.Abs makes it positive, e.g. -36288000000000
      // becomes 42 days, and the subclass uses its whole Days.
      var t = new TimeSpan(Math.Abs(memberMaxPwdAge));
      var filter = new StringBuilder();
      filter.Append("(&");
      filter.Append(BuildBaseUserFilter());
      // ANDs the subclass's pwdLastSet window with the base user filter.
      filter.Append(BuildPasswordExpireFilter(t));
      filter.Append(")");

      return filter.ToString();
    }

    private ICollection<byte[]> GetPasswordExpiredUserGuids(
      ManagedDomain managedDomain, IHttpContext context) {
      var domainContext = new AdsPath(managedDomain.Name, managedDomain.DefaultNamingContext);
      return GetPasswordExpiredUserGuids(domainContext, context);
    }

    private ICollection<byte[]> GetPasswordExpiredUserGuids(AdsPath baseObjectPath, IHttpContext context) {
      var searcher = new DirectoryObjectSearcher(baseObjectPath, context);
      searcher.SearchFilter = BuildBaseUserFilter();
      searcher.SearchScope = ADS_SCOPEENUM.ADS_SCOPE_SUBTREE;
      searcher.SetPropertiesToLoad(new string[] { "objectGuid", "msDS-UserPasswordExpiryTimeComputed" });
      searcher.PageSize = 100;
      // Every user matching the base filter is returned; the subclass's date test, not LDAP,
      // narrows the set, and no cap is applied here.
      var objects = searcher.ExecuteSearch();
      var userGuids = new List<byte[]>();

      foreach (var result in objects) {
        if (result.Contains("msDS-UserPasswordExpiryTimeComputed") &&
          result.Contains("objectGuid")) {
          var pwdExpireDate = result.GetPropertyValue<long>("msDS-UserPasswordExpiryTimeComputed");
          // The never and unspecified sentinels are skipped before conversion, so such users are
          // not reported.
          if (!AdsLargeInteger.IsNever(pwdExpireDate) && !AdsLargeInteger.IsUnspecified(pwdExpireDate)) {
            var userPasswordExpireDate = AdsiConvert.ToDateTime(pwdExpireDate);
            if (IsPasswordExpireDateWithinReportLimit(userPasswordExpireDate)) {
              userGuids.Add(result.GetPropertyValue<byte[]>("objectGuid"));
            }
          }
        }
      }

      return userGuids;
    }

    private ICollection<byte[]> GetPwdExpiredUserGuidsForDefaultDomainPolicy(
      ManagedDomain managedDomain, IHttpContext context) {
      var domainContext = new AdsPath(managedDomain.Name, managedDomain.DefaultNamingContext);
      var searcher = new DirectoryObjectSearcher(domainContext, context);
      // Runs the filter a single lower-Mode domain would return, rooted at the domain's naming
      // context, and keeps each objectGuid found.
      searcher.SearchFilter = BuildDefaultDomainPolicyPwdExpiredUserFilter(managedDomain, context);
      searcher.SearchScope = ADS_SCOPEENUM.ADS_SCOPE_SUBTREE;
      searcher.SetPropertiesToLoad(new string[] { "objectGuid" });
      var objects = searcher.ExecuteSearch();
      var userGuids = new List<byte[]>();

      foreach (var result in objects) {
        if (result.Contains("objectGuid")) {
          userGuids.Add(result.GetPropertyValue<byte[]>("objectGuid"));
        }
      }

      return userGuids;
    }

    /// <summary>
    /// Shared by both paths: requires person category, user class and a bit-and match on
    /// sAMAccountType, and excludes any account whose userAccountControl has any bit of the given
    /// mask set.
    /// </summary>
    private static string BuildBaseUserFilter() {
      var filter = new StringBuilder();
      filter.Append("(&");
      filter.Append(FilterBuilder.Create("objectCategory", "person"));
      //Properly identify user objects.
      filter.Append(FilterBuilder.Create(
        "objectClass", "user"));

      filter.Append(FilterBuilder.CreateBitAndMatch("sAMAccountType", 805306368));

      filter.Append(FilterBuilder.CreateNegation(FilterBuilder.CreateBitOrMatch(
        "userAccountControl", 329728)));

      filter.Append(")");

      return filter.ToString();
    }

    /// <summary>
    /// Returns maxPwdAge raw from the default naming context, leaving sentinels to the caller; any
    /// bind or read failure is rethrown as DirectoryComException naming the domain and wrapping the
    /// original exception.
    /// </summary>
    private static long GetDefaultDomainPolicyMaxPwdAge(
      ManagedDomain managedDomain, IHttpContext context) {
      var domainContext = new AdsPath(managedDomain.Name, managedDomain.DefaultNamingContext);
      IADsLargeInteger memberMaxPwdAge;
      try {
        var defaultNC = AdmObjectFactory.GetObject<IAdmTop>(domainContext, context, ADS_AUTHENTICATION_ENUM.ADS_NO_AUTHENTICATION);
        memberMaxPwdAge = (IADsLargeInteger)((IADs)defaultNC).Get("maxPwdAge");
      } catch (Exception ex) {
        var error = string.Format(
          CultureInfo.CurrentCulture, Strings.ErrorDomainPwdPolicyCanNotBeRetrievedTemplate, managedDomain.Name);
        throw new DirectoryComException(error, ex);
      }

      return AdsLargeInteger.ToInt64(memberMaxPwdAge);
    }

    private int sizeLimit;
  }
}
