using System;
using System.Text;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Web.Common;

namespace Daldalio.Adaxes.Web.Reports {

  /// <summary>
  /// Password soon to expire users LDAP filter builder.
  /// </summary>
  public class SoonToExpirePasswordUsersAsyncFilterBuilder : PasswordExpiresUsersAsyncFilterBuilder {

    /// <summary>
    /// Initializes a new instance of the 
    /// <see cref="SoonToExpirePasswordUsersAsyncFilterBuilder"/> class.
    /// </summary>
    /// <param name="baseObjectPath">
    /// Path to the base object where the search will be carried out.
    /// </param>
    /// <param name="context">
    /// WEB context.
    /// </param>
    /// <param name="daysNumber">
    /// Number of days before password expire.
    /// </param>
    /// <param name="sizeLimit">
    /// Search size limit.
    /// </param>
    public SoonToExpirePasswordUsersAsyncFilterBuilder(
      string baseObjectPath, IHttpContext context, int daysNumber, int sizeLimit) :
      base(baseObjectPath, context, sizeLimit) {
      this.passwordExpireWithinDays = daysNumber;
    }

    #region PasswordExpiresUsersAsyncFilterBuilder Members
    /// <summary>
    /// Builds LDAP filter for search.
    /// </summary>
    /// <returns>
    /// LDAP filter.
    /// </returns>
    protected override string BuildSearchFilter() {
      // A zero or negative day count returns a filter that matches nothing and skips all directory
      // access.
      if (passwordExpireWithinDays <= 0) {
        return FilterBuilder.CreateNegation("(objectClass=*)");
      }
      return base.BuildSearchFilter();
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
    protected override string BuildPasswordExpireFilter(TimeSpan passwordMaxAge) {
      // The lower bound excludes passwords that have already expired (set before now minus
      // maxPwdAge.Days). The upper bound adds the report window. For example, with 42 days and 5
      // days, pwdLastSet must fall between now−42d and now−37d.
      var today = DateTime.Now.AddDays(-passwordMaxAge.Days);
      long lastSetFileTime = today.ToFileTime();

      var reportFinalDate = today.AddDays(passwordExpireWithinDays);
      long reportFinalFileTime = reportFinalDate.ToFileTime();

      var filter = new StringBuilder();
      filter.Append("(&");
      //Filter out users whose password never expired.
      filter.Append(FilterBuilder.CreateNegation(FilterBuilder.CreateLess("pwdLastSet", lastSetFileTime)));
      //Filter out users who will not reach password expiration date within report.
      filter.Append(FilterBuilder.CreateLess("pwdLastSet", reportFinalFileTime));
      filter.Append(")");

      return filter.ToString();
    }

    /// <summary>
    /// Checks whether the user's password expires within the report limit. For example, if
    /// users whose passwords expire within 2 days are to be reported, then any user with
    /// password expire date less than 2 days from now will be included in the report.
    /// </summary>
    /// <param name="userPasswordExpireDate">
    /// User password expire date.
    /// </param>
    /// <returns>
    /// True when the user's password expires within the report limit, false if not.
    /// </returns>
    protected override bool IsPasswordExpireDateWithinReportLimit(DateTime userPasswordExpireDate) {
      var limit = DateTime.Now.AddDays(passwordExpireWithinDays);
      // Both ends are exclusive, so already-expired passwords and those expiring exactly at the
      // limit are left out.
      return userPasswordExpireDate < limit && userPasswordExpireDate > DateTime.Now;
    }
    #endregion

    readonly int passwordExpireWithinDays;
  }
}
