/*
 * Holds a domain's password policy settings and renders them as a localized statement of
 * requirements for users. BuildPasswordRequrementsMessage picks each rule that is in effect and
 * formats it from resource strings. It joins the rules as an HTML list or as indented plain-text
 * lines, then wraps the result in an overall requirements template. Age values are converted from
 * seconds into localized durations.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Directory.Connectors
{
    /// <summary>
    /// Information about the password policy of the domain.
    /// </summary>
    [CLSCompliant(false)]
    internal class PasswordPolicyInfo
    {
        private string adsPath;
        /// <summary>
        /// Password ages are stored in whole seconds. A value of zero leaves the matching
        /// requirement out of the message.
        /// </summary>
        private int maxPasswordAgeSec;
        private int minPasswordAgeSec;
        private int minPasswordLength;
        private bool passwordComplexityEnabled;
        private int passwordHistoryLength;
        private TimeSpan? lockoutDuration;
        private int lockoutThreshold;

        /// <summary>
        /// Active Directory password policy ADsPath.
        /// </summary>
        public string AdsPath
        {
            get
            {
                return adsPath;
            }

            set
            {
                adsPath = value;
            }
        }

        /// <summary>
        /// Maximum password age.
        /// </summary>
        public int MaxPasswordAgeSec
        {
            get
            {
                return maxPasswordAgeSec;
            }

            set
            {
                maxPasswordAgeSec = value;
            }
        }

        /// <summary>
        /// Minimum password age.
        /// </summary>
        public int MinPasswordAgeSec
        {
            get
            {
                return minPasswordAgeSec;
            }

            set
            {
                minPasswordAgeSec = value;
            }
        }

        /// <summary>
        /// Minimum password length.
        /// </summary>
        public int MinPasswordLength
        {
            get
            {
                return minPasswordLength;
            }

            set
            {
                minPasswordLength = value;
            }
        }

        /// <summary>
        /// Indicates whether password complexity is enabled.
        /// </summary>
        public bool PasswordComplexityEnabled
        {
            get
            {
                return passwordComplexityEnabled;
            }

            set
            {
                passwordComplexityEnabled = value;
            }
        }

        /// <summary>
        /// Number of different password allowed before allowing the user to specify a password that the user has used before.
        /// '0' means no password history is maintained.
        /// </summary>
        public int PasswordHistoryLength
        {
            get
            {
                return passwordHistoryLength;
            }

            set
            {
                passwordHistoryLength = value;
            }
        }

        /// <summary>
        /// The length of time that the lock-out statistics are maintained.
        /// </summary>
        public TimeSpan? LockoutDuration
        {
            get
            {
                return lockoutDuration;
            }

            set
            {
                lockoutDuration = value;
            }
        }

        /// <summary>
        /// Number of unsuccessful password change attempts that causes an account to be lock out.
        /// '0' means the account will never be lock out as a result of password change attempts.
        /// </summary>
        public int LockoutThreshold
        {
            get
            {
                return lockoutThreshold;
            }

            set
            {
                lockoutThreshold = value;
            }
        }

        /// <summary>
        /// Rules are added in a fixed order: minimum length, complexity (two entries), maximum age,
        /// minimum age, history. With PasswordRejectionMessage the maximum age is left out. With
        /// HtmlFormat the complexity entry uses its HTML variant and the list is rendered as HTML.
        /// If no rule applies, the result is an empty string rather than the template.
        /// </summary>
        internal string BuildPasswordRequrementsMessage(BuildPasswordRequrementsMessageOptions options)
        {
            var asPasswordRejectionMessage = (options & BuildPasswordRequrementsMessageOptions.PasswordRejectionMessage) != 0;
            var htmlFormat = (options & BuildPasswordRequrementsMessageOptions.HtmlFormat) != 0;

            var requirements = new List<string>();

            // A length of one and a length greater than one use separate resources so the text
            // agrees in number. History length uses the same split below.
            if (this.MinPasswordLength > 0)
            {
                string lengthRequirement;
                if (this.MinPasswordLength == 1)
                {
                    lengthRequirement = Strings.PasswordRequirementMinLenSingle;
                }
                else
                {
                    lengthRequirement = string.Format(CultureInfo.CurrentCulture, Strings.PasswordRequirementMinLenPluralTemplate, this.MinPasswordLength);
                }

                requirements.Add(lengthRequirement);
            }

            if (this.PasswordComplexityEnabled)
            {
        #pragma warning disable LX0009 // Hidden string is used in SetPassword, SetPasswordRejectionMessage. Start of Section
                requirements.Add(Strings.PasswordRequirementNotSimilarToAccountName);
                requirements.Add(htmlFormat ? Strings.PasswordRequirementComplexHtml : Strings.PasswordRequirementComplex); 
        #pragma warning restore LX0009 // End of Section
            }

            if (!asPasswordRejectionMessage && this.MaxPasswordAgeSec != 0)
            {
                string maxPasswordAgeRequirement = string.Format(CultureInfo.CurrentCulture, Strings.PasswordRequirementMaxAgeTemplate, GetPasswordAgeIntervalString(this.MaxPasswordAgeSec));
                requirements.Add(maxPasswordAgeRequirement);
            }

            if ((this.MinPasswordAgeSec != 0))
            {
                var minPasswordAgeRequirement = string.Format(CultureInfo.CurrentCulture, Strings.PasswordRequirementMinAgeTemplate, GetPasswordAgeIntervalString(this.MinPasswordAgeSec));
                requirements.Add(minPasswordAgeRequirement);
            }

            if ((this.PasswordHistoryLength != 0))
            {
                string passwordHistoryRequirement;
                if (this.PasswordHistoryLength == 1)
                {
                    passwordHistoryRequirement = Strings.PasswordRequirementHistoryLengthOnePassword;
                }
                else
                {
                    passwordHistoryRequirement = string.Format(CultureInfo.CurrentCulture, Strings.PasswordRequirementHistoryLengthPluralTemplate, this.PasswordHistoryLength);
                }

                requirements.Add(passwordHistoryRequirement);
            }
            
            // Returning early keeps an empty policy from producing only the surrounding template
            // text.
            if (requirements.Count == 0)
            {
                return string.Empty;
            }

            var requirementsSb = new StringBuilder();

            if (requirements.Count > 0)
            {
                // Each rule becomes an li item inside a single ul, and a period is appended only
                // inside the last item.
                if (htmlFormat)
                {
                    requirementsSb.Append("<ul>");

                    for (int i = 0; i < requirements.Count; i++)
                    {
                        var requirement = requirements[i];
                        requirementsSb.Append("<li>");
                        requirementsSb.Append(requirement);

                        if (i == requirements.Count - 1)
                        {
                            requirementsSb.Append(".");
                        }
                        requirementsSb.Append("</li>");
                    }
                    requirementsSb.Append("</ul>");
                }

                else
                {
                    // Each rule becomes a line prefixed with four spaces and a dash. Lines are
                    // separated by line breaks, with none after the last line, which gets the
                    // closing period instead. Example: MinPasswordLength 8 and
                    // PasswordHistoryLength 1 produce two lines, and the second ends in a period.
                    for (int i = 0; i < requirements.Count; i++)
                    {
                        var requirement = requirements[i];
                        requirementsSb.Append("    - " + requirement);
                        if (i != requirements.Count - 1)
                        {
                            requirementsSb.AppendLine();
                        }
                        else
                        {
                            requirementsSb.Append(".");
                        }
                    }
                }
            }

            // The StringBuilder is passed as the format argument, so its text is inserted into the
            // overall requirements template through ToString.
            var result = string.Format(CultureInfo.CurrentCulture, Strings.PasswordRequirementsTemplate, requirementsSb);
            return result;
        }

        /// <summary>
        /// Converts the seconds to a TimeSpan and formats it as a duration for the current
        /// localization context. For example, 86400 becomes a one-day span.
        /// </summary>
        private static string GetPasswordAgeIntervalString(int passwordAgeSec)
        {
            return FormatHelper.AsDuration(TimeSpan.FromSeconds(passwordAgeSec), LocalizationContext.Current);

        }
    }
}
