/*
 * Renders a license as plain text or HTML. The output has a title and three groups: identity and
 * owner, then expiration, user limit and upgrade protection, then free-form details. In HTML each
 * group is a paragraph and each field a bold label plus a line break. In text each field is a
 * "Label: value" line and groups are separated by an empty line. Dates are converted to local time
 * and shown as short dates in the current culture.
 */
using System;
using System.Text;
using System.Globalization;

using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Resources;

namespace Daldalio.Adaxes.Licensing
{
    /// <summary>
    /// Static class to build visual representation of the license.
    /// </summary>
    internal static class LicenseVisualPresenter
    {
        /// <summary>
        /// Builds visual representation of the license.
        /// </summary>
        public static string BuildLicenseInfo(AdaxesLicense license, bool html)
        {
            // A null license throws ArgumentNullException.
            if (license == null)
            {
                throw new ArgumentNullException("license");
            }

            StringBuilder result = new StringBuilder();

            string heading;
            if (html)
            {
                heading = "<h3>{0}</h3>";
            }
            else
            {
                heading = "{0}\n\n";
            }

            result.Append(string.Format(CultureInfo.CurrentCulture, heading, LicensingStrings.LicenseInfoTitle));

            if (html)
            {
                // The first group's paragraph opens here and is closed and replaced at each group
                // boundary. The last one is closed at the end.
                result.Append(@"<p style=""line-height: 2"">");
            }

            AddLicenseInfoItem(result, LicensingStrings.LicenseFieldLicenseId, license.LicenseId, html);
            AddLicenseInfoItem(result, LicensingStrings.LicenseFieldIssueDate,
                LicenseDateToString(license.IssueDate), html);

            // Prefers the commercial name. Otherwise it uses only major and minor with the
            // invariant culture, so version 3.14.2 shows as "3.14".
            string productVersionString;
            if (!string.IsNullOrEmpty(license.CommercialName))
            {
                productVersionString = license.CommercialName;
            }
            else
            {
                productVersionString = string.Format(CultureInfo.InvariantCulture, "{0}.{1}",
                    license.ProductVersion.Major, license.ProductVersion.Minor);
            }
            AddLicenseInfoItem(result, LicensingStrings.LicenseFieldProductVersion, productVersionString, html);

            AddLicenseInfoItem(result, LicensingStrings.LicenseFieldOwnerName, license.OwnerName, html);

            if (!string.IsNullOrEmpty(license.Company))
            {
                AddLicenseInfoItem(result, LicensingStrings.LicenseFieldOwnerCompany, license.Company, html);
            }

            string mailTo;
            if (html)
            {
                // In HTML mode the email becomes a mailto link with the address as its visible
                // text. In text mode it is shown as is.
                mailTo = string.Format(CultureInfo.InvariantCulture, @"<a href=""mailto:{0}"">{1}</a>", license.Email, license.Email);
            }
            else
            {
                mailTo = license.Email;
            }

            AddLicenseInfoItem(result, LicensingStrings.LicenseFieldOwnerEmail, mailTo, html);

            if (html)
            {
                result.Append("</p>");
                result.Append(@"<p style=""line-height: 2"">");
            }
            else
            {
                // Each item already ends in a newline, so this extra one leaves an empty line
                // between groups.
                result.Append("\n");
            }

            // MinValue means no expiry, and the row is left out. The comparison is against UTC
            // now. The remaining time is added only while the date is still ahead; once passed,
            // just the date is shown.
            if (license.ExpireDate != DateTime.MinValue)
            {
                DateTime utcTimeNow = DateTime.Now.ToUniversalTime();
                string expirationDate = LicenseDateToString(license.ExpireDate);
                string expDateString;
                if (license.ExpireDate > utcTimeNow)
                {
                    string timeLeft = GetTimeSpanLeftString(license.ExpireDate);
                    expDateString = string.Format(CultureInfo.CurrentCulture, "{0} ({1})",
                        expirationDate, timeLeft);
                }
                else
                {
                    expDateString = expirationDate;
                }
                AddLicenseInfoItem(result, LicensingStrings.LicenseFieldExpirationDate, expDateString, html);
            }

            int allowedUsersNumber = license.AllowedUsersNumber;

            // -1 is shown as the localized unlimited text; any other value is printed as a number.
            if (allowedUsersNumber == -1)
            {
                AddLicenseInfoItem(result, LicensingStrings.LicenseFieldNumberOfUsers, LicensingStrings.LicenseUnlimitedUsersNumber, html);
            }
            else
            {
                AddLicenseInfoItem(result, LicensingStrings.LicenseFieldNumberOfUsers, allowedUsersNumber.ToString(CultureInfo.CurrentCulture), html);
            }

            // The upgrade-protection row appears only when its end date differs from the issue
            // date.
            if (license.UpgradeProtectionEndingDate != license.IssueDate)
            {
                AddLicenseInfoItem(result, LicensingStrings.LicenseFieldUpgradeProtection,
                    LicenseDateToString(license.UpgradeProtectionEndingDate), html);
            }

            if (html)
            {
                result.Append("</p>");
                result.Append(@"<p style=""line-height: 2"">");
            }
            else
            {
                result.Append("\n");
            }


            // Details are appended unescaped, after a horizontal rule in HTML mode, and only when
            // non-empty.
            if (!string.IsNullOrEmpty(license.Details))
            {
                if (html)
                {
                    result.Append("<hr>");
                }
                result.Append(license.Details);
                result.Append(html ? "<br>" : "\n");
            }

            if (html)
            {
                result.Append("</p>");
            }

            return result.ToString();
        }

		/// <summary>
		/// Converts the end date to local time so both ends of the span are local before
		/// FormatHelper.AsDaysLeft formats the remaining days.
		/// </summary>
		public static string GetTimeSpanLeftString(DateTime endDate)
		{
            DateTime start = DateTime.Now;
            DateTime end = endDate.ToLocalTime();
            return FormatHelper.AsDaysLeft(start, end);
		}

        /// <summary>
        /// Formats with the current culture; the title and value are inserted without escaping in
        /// either mode.
        /// </summary>
        private static void AddLicenseInfoItem(StringBuilder sb, string title, string value, bool html)
        {
            string heading;
            if (html)
            {
                heading = "<b>{0}: </b>{1}<br>";
            }
            else
            {
                heading = "{0}: {1}\n";
            }
            sb.Append(string.Format(CultureInfo.CurrentCulture, heading, title, value));
        }


        /// <summary>
        /// ToLocalTime treats Utc and Unspecified dates as UTC, then "d" gives the current
        /// culture's short date pattern.
        /// </summary>
        private static string LicenseDateToString(DateTime date)
        {
            return date.ToLocalTime().ToString("d", CultureInfo.CurrentCulture);
        }
    }
}
