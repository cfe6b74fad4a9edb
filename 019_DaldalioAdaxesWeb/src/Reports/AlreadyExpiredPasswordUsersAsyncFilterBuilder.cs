using System;
using System.Globalization;
using System.Text;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Utils;

namespace Daldalio.Adaxes.Web.Reports {

  /// <summary>
  /// Already password expired users LDAP filter builder.
  /// </summary>
  public class AlreadyExpiredPasswordUsersAsyncFilterBuilder : PasswordExpiresUsersAsyncFilterBuilder {

    /// <summary>
    /// Initializes a new instance of the 
    /// <see cref="AlreadyExpiredPasswordUsersAsyncFilterBuilder"/> class.
    /// </summary>
    /// <param name="baseObjectPath">
    /// Path to the base object where the search will be carried out.
    /// </param>
    /// <param name="context">
    /// WEB context.
    /// </param>
    /// <param name="sizeLimit">
    /// Search size limit.
    /// </param>
    public AlreadyExpiredPasswordUsersAsyncFilterBuilder(
      string baseObjectPath, IHttpContext context, int sizeLimit) :
      base(baseObjectPath, context, sizeLimit) {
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
      // Only whole days of maxPwdAge count, and local time is used. A password set before (now −
      // maxPwdAge.Days) has already expired.
      var today = DateTime.Now.AddDays(-passwordMaxAge.Days);
      long reportExpiredDate = today.ToFileTime();

      var filter = new StringBuilder();

      filter.Append("(&");
      //Filter out users that have never logged in.
      filter.Append(FilterBuilder.CreateNegation(
        FilterBuilder.Create("pwdLastSet", 0.ToString(CultureInfo.InvariantCulture))));
      //Filter out users whose password never expired.
      filter.Append(FilterBuilder.CreateLess("pwdLastSet", reportExpiredDate));
      
      filter.Append(")");
      
      return filter.ToString();
    }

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
    /// True when the user's password expires within the report limit, false if not.
    /// </returns>
    protected override bool IsPasswordExpireDateWithinReportLimit(DateTime userPasswordExpireDate) {
      // Expiry dates equal to or later than now are excluded.
      return userPasswordExpireDate < DateTime.Now;
    }
  }
}
