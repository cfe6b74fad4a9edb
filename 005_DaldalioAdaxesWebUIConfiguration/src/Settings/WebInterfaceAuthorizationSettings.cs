/*
 * Maps an ASP.NET authorization section onto one of three modes, plus allow and deny lists of
 * users and groups that an editor can change. GetAuthorizationType infers the mode from the rule
 * order, and Load uses it to fill the lists. IsModified rebuilds the same view from the section
 * and compares it with the edited state. Save clears all rules and writes a fixed pattern for the
 * chosen mode. Load, IsModified and Save all need ConfigurationObject to be set first, and CopyTo
 * copies only the edited state, not the section.
 */
using System;
using System.Web.Configuration;
using Daldalio.Adaxes.Web.UI.Configuration.Utils;
using System.Linq;
using System.Collections.Generic;

namespace Daldalio.Adaxes.Web.UI.Configuration.Settings
{
    internal class WebInterfaceAuthorizationSettings : WebInterfaceSettingsImpl
    {
        /// <summary>
        /// '?' is the ASP.NET authorization wildcard for anonymous users; Save always appends a
        /// rule denying it.
        /// </summary>
        internal const string authenticatedUsers = "?";
        /// <summary>
        /// '*' matches all users; Save puts it in the deny rule that follows the allow rule in
        /// AllowSpecificOnly mode.
        /// </summary>
        internal const string denyAllUsers = "*";

        private AuthorizationSection authorizationElement;

        /// <summary>
        /// Defaults to AllowAllUsers, which Save writes as nothing but the trailing anonymous-deny
        /// rule.
        /// </summary>
        private WebInterfaceAuthorizationType authorizationType;
        private List<string> allowUsers;
        private List<string> allowGroups;
        private List<string> denyUsers;
        private List<string> denyGroups;

        public WebInterfaceAuthorizationSettings(string configurationType)
            : base(configurationType)
        {
            allowUsers = new List<string>();
            allowGroups = new List<string>();
            denyUsers = new List<string>();
            denyGroups = new List<string>();
            authorizationType = WebInterfaceAuthorizationType.AllowAllUsers;
        }

        public WebInterfaceAuthorizationType AuthorizationType
        {
            get { return authorizationType; }
            set { authorizationType = value; }
        }

        public List<string> AllowGroups
        {
             get { return allowGroups; }
        }

        public List<string> AllowUsers
        {
            get { return allowUsers; }
        }

        public List<string> DenyGroups
        {
            get { return denyGroups; }
        }

        public List<string> DenyUsers
        {
            get { return denyUsers; }
        }

        /// <summary>
        /// Rules are examined in order and the first decisive one wins: an Allow rule means
        /// AllowSpecificOnly, and a non-Allow rule with roles or with any user other than '?' means
        /// DenyScpecific. If no rule qualifies, the result is AllowAllUsers. For example, the pair
        /// Save writes for AllowSpecificOnly (Allow a, then Deny '*') returns at the first rule,
        /// while a section holding only Deny '?' falls through to AllowAllUsers.
        /// </summary>
        private static WebInterfaceAuthorizationType GetAuthorizationType(AuthorizationSection authorizationElement)
        {
            foreach (AuthorizationRule rule in authorizationElement.Rules)
            {
                if (rule.Action == AuthorizationRuleAction.Allow)
                {
                    return WebInterfaceAuthorizationType.AllowSpecificOnly;
                }
                if (rule.Roles.Count > 0)
                {
                    return WebInterfaceAuthorizationType.DenyScpecific;
                }
                foreach (string user in rule.Users)
                {
                    if (!StringComparer.OrdinalIgnoreCase.Equals(user, authenticatedUsers))
                    {
                        return WebInterfaceAuthorizationType.DenyScpecific;
                    }
                }
            }
            return WebInterfaceAuthorizationType.AllowAllUsers;
        }

        public override object DefaultConfigurationObject
        {
            set
            {
                // Only the type is checked here; the default object is handed to the base class
                // and not stored in authorizationElement.
                ExceptionThrowHelper.ThrowIfFailedToCastConfigElement(value, typeof(AuthorizationSection));
                base.DefaultConfigurationObject = value;
            }
        }

        public override object ConfigurationObject
        {
            get
            {
                return authorizationElement;
            }
            set
            {
                // Unlike the DefaultConfigurationObject setter, this keeps the value only in this
                // class's field and does not pass it to the base class.
                authorizationElement = value as AuthorizationSection;
                if (authorizationElement == null)
                    ExceptionThrowHelper.ThrowConfigElementInvalidCastException(typeof(AuthorizationSection));
            }
        }

        public override bool IsModified()
        {
            ExceptionThrowHelper.ThrowIfConfigElementIsNull(authorizationElement);

            // A different inferred mode already counts as modified, so the list comparison below
            // only runs when both sides agree on the mode.
            WebInterfaceAuthorizationType elementAuthorizationType = GetAuthorizationType(authorizationElement);
            if (elementAuthorizationType != authorizationType)
            {
                return true;
            }

            List<string> elementAllowUsers = new List<string>();
            List<string> elementAllowGroups = new List<string>();
            // Collects roles from every rule, plus users that are either in an Allow rule or are
            // neither '?' nor '*', so the wildcard rules that Save adds in deny form stay out of
            // the comparison.
            foreach (AuthorizationRule rule in authorizationElement.Rules)
            {
                elementAllowGroups.AddRange(rule.Roles.Cast<string>().ToList());
                foreach (string user in rule.Users)
                {
                    if (rule.Action == AuthorizationRuleAction.Allow ||
                        (!StringComparer.OrdinalIgnoreCase.Equals(user, authenticatedUsers) &&
                         !StringComparer.OrdinalIgnoreCase.Equals(user, denyAllUsers)))
                    {
                        elementAllowUsers.Add(user);
                    }
                }
            }
            // Both sides are sorted before comparing, so order does not matter but duplicates and
            // letter case still do.
            elementAllowGroups.Sort();
            elementAllowUsers.Sort();

            // In this mode any collected user or group means the section holds something beyond
            // the plain anonymous-deny rule.
            if (authorizationType == WebInterfaceAuthorizationType.AllowAllUsers)
            {
                if (elementAllowGroups.Count != 0 || elementAllowUsers.Count != 0)
                {
                    return true;
                }
                return false;
            }

            List<string> allowDenyGroups = new List<string>();
            List<string> allowDenyUsers = new List<string>();
            switch (authorizationType)
            {
                case WebInterfaceAuthorizationType.AllowSpecificOnly:
                    allowDenyGroups.AddRange(allowGroups);
                    allowDenyUsers.AddRange(allowUsers);
                    break;
                case WebInterfaceAuthorizationType.DenyScpecific:
                    allowDenyGroups.AddRange(denyGroups);
                    allowDenyUsers.AddRange(denyUsers);
                    break;
            }
            allowDenyGroups.Sort();
            allowDenyUsers.Sort();

            // Worked case: AllowSpecificOnly with allowUsers [b, a] against a section with Allow
            // users a, b and Deny '*' gives [a, b] on both sides, so counts and sequences match
            // and the result is false.
            if (elementAllowGroups.Count != allowDenyGroups.Count ||
                    elementAllowUsers.Count != allowDenyUsers.Count)
            {
                return true;
            }

            if (!elementAllowGroups.SequenceEqual(allowDenyGroups) ||
                        !elementAllowUsers.SequenceEqual(allowDenyUsers))
            {
                return true;
            }
            return false;
        }

        public override void Load()
        {
            ExceptionThrowHelper.ThrowIfConfigElementIsNull(authorizationElement);

            // The lists are cleared first because they are filled by appending; the mode is then
            // re-derived so only rules matching it contribute.
            allowUsers.Clear();
            allowGroups.Clear();
            denyUsers.Clear();
            denyGroups.Clear();

            authorizationType = GetAuthorizationType(authorizationElement);

            foreach (AuthorizationRule rule in authorizationElement.Rules)
            {
                if (authorizationType == WebInterfaceAuthorizationType.AllowSpecificOnly
                        && rule.Action == AuthorizationRuleAction.Allow)
                {
                    allowGroups.AddRange(rule.Roles.Cast<string>().ToList());
                    allowUsers.AddRange(rule.Users.Cast<string>().ToList());
                }
                else if (authorizationType == WebInterfaceAuthorizationType.DenyScpecific
                            && rule.Action == AuthorizationRuleAction.Deny)
                {
                    denyGroups.AddRange(rule.Roles.Cast<string>().ToList());
                    foreach (string user in rule.Users)
                    {
                        // The anonymous wildcard is dropped here since Save re-adds it as its own
                        // trailing rule.
                        if (!StringComparer.OrdinalIgnoreCase.Equals(user, authenticatedUsers))
                        {
                            denyUsers.Add(user);
                        }
                    }
                }
            }
        }

        public override void Save()
        {
            ExceptionThrowHelper.ThrowIfConfigElementIsNull(authorizationElement);

            // All existing rules are replaced, so only what the mode and the four lists can
            // express is written back.
            authorizationElement.Rules.Clear();

            AuthorizationRule rule = null;

            switch (authorizationType)
            {
                case WebInterfaceAuthorizationType.AllowSpecificOnly:
                    rule = new AuthorizationRule(AuthorizationRuleAction.Allow);
                    rule.Users.AddRange(allowUsers.ToArray());
                    rule.Roles.AddRange(allowGroups.ToArray());
                    // The Allow rule precedes Deny '*' because ASP.NET applies the first rule that
                    // matches, so listed users and groups get through before everyone else is
                    // denied.
                    authorizationElement.Rules.Add(rule);
                    rule = new AuthorizationRule(AuthorizationRuleAction.Deny);
                    rule.Users.Add(denyAllUsers);
                    authorizationElement.Rules.Add(rule);
                    break;
                case WebInterfaceAuthorizationType.DenyScpecific:
                    rule = new AuthorizationRule(AuthorizationRuleAction.Deny);
                    rule.Users.AddRange(denyUsers.ToArray());
                    rule.Roles.AddRange(denyGroups.ToArray());
                    authorizationElement.Rules.Add(rule);
                    break;
            }

            // Appended last for every mode, so it applies only to requests that no earlier rule
            // matched.
            rule = new AuthorizationRule(AuthorizationRuleAction.Deny);
            rule.Users.Add(authenticatedUsers);
            authorizationElement.Rules.Add(rule);
        }

        public override void CopyTo(object copy)
        {
            WebInterfaceAuthorizationSettings authData = copy as WebInterfaceAuthorizationSettings;
            if (authData == null)
            {
                return;
            }
            // The lists are copied, so edits to the copy's lists leave this instance's lists as
            // they are.
            authData.authorizationType = this.authorizationType;
            authData.allowUsers = new List<string>(this.allowUsers);
            authData.allowGroups = new List<string>(this.allowGroups);
            authData.denyUsers = new List<string>(this.denyUsers);
            authData.denyGroups = new List<string>(this.denyGroups);
        }
    }
}
