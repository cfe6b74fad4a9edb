using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Configuration;
using Daldalio.Adaxes.Web.Resources;
using Daldalio.Adaxes.Web.Utils;

namespace Daldalio.Adaxes.Web.Authentication
{
    /// <summary>
    /// Holds the security answer template and the answer the user entered, passed on to the
    /// change-password call.
    /// </summary>
    public class SecurityQuestionOptions
    {
        private string securityAnswerTemplate;
        private string securityUserAnswer;

        public SecurityQuestionOptions(string securityAnswerTemplate, string securityUserAnswer)
        {
            this.securityAnswerTemplate = securityAnswerTemplate;
            this.securityUserAnswer = securityUserAnswer;
        }

        public string SecurityAnswerTemplate
        {
            get { return securityAnswerTemplate; }
            set { securityAnswerTemplate = value; }
        }

        public string SecurityUserAnswer
        {
            get { return securityUserAnswer; }
            set { securityUserAnswer = value; }
        }
    }

    /// <summary>
    /// Represents the options of username specification when signing in.
    /// </summary>
    /// <remarks>
    /// Under the term "username" the username and the default domain is meant.
    /// The username can be specified in a non-standard form (e.g. as e-mail).
    /// The default domain can be explicitly specified.
    /// It can be determined from a username, but may also use an external value.
    /// </remarks>
    public class UsernameOptions
    {
        private string defaultDomainName;
        private ReadOnlyCollection<string> usernameProperties;
        private string usernameExampleText;
        private bool preventUsernameDisclosure;

        internal UsernameOptions(string defaultDomainName, IList<string> usernameProperties, string usernameExampleText, bool preventUsernameDisclosure)
        {
            this.defaultDomainName = defaultDomainName;
            this.usernameProperties = new ReadOnlyCollection<string>(usernameProperties);
            this.usernameExampleText = usernameExampleText;
            this.preventUsernameDisclosure = preventUsernameDisclosure;
        }

        /// <summary>
        /// Gets the name of the default domain or <see langword="null"/> if the default domain name is read from a username in an unspecified form.
        /// </summary>
        public string DefaultDomainName
        {
            get { return this.defaultDomainName; }
        }

        /// <summary>
        /// True only when there is no default domain and no username properties, so only the
        /// standard username form can be resolved.
        /// </summary>
        public bool OnlyStandardUsernameIsAllowed
        {
            get { return this.defaultDomainName == null && this.UsernameProperties.Count == 0; }
        }

        /// <summary>
        /// Gets a collection, containing names of user properties which are used when the username is specified in a non-standard form (e.g. as e-mail).
        /// </summary>
        public ReadOnlyCollection<string> UsernameProperties
        {
            get { return this.usernameProperties; }
        }

        /// <summary>
        /// Gets the text below the username text box (e.g. "username@domain").
        /// </summary>
        public string UsernameExampleText
        {
            get { return this.usernameExampleText; }
        }

        public bool PreventUsernameDisclosure
        {
            get { return this.preventUsernameDisclosure; }
        }

        public static UsernameOptions Create(IHttpContext context, SignInOptionsElement configElement)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }
            if (configElement == null)
            {
                throw new ArgumentNullException("configElement");
            }

            string defaultDomain = null;
            // With the default domain disabled, DefaultDomainName stays null and the domain must
            // come from the username.
            if (configElement.DefaultDomain.GetEnabled())
            {
                defaultDomain = GetDefaultDomain(context, configElement);
            }

            string[] propertyNames = GetPropertyNames(configElement);
            string usernameExampleText = GetUsernameExampleText(configElement, defaultDomain);
            bool preventUsernameDisclosure = configElement.PreventUsernameDisclosure;

            return new UsernameOptions(defaultDomain, propertyNames, usernameExampleText, preventUsernameDisclosure);
        }

        private static string GetDefaultDomain(IHttpContext context, SignInOptionsElement configElement)
        {
            ManagedDomainCache domainCache;
            try
            {
                // A failure to build the domain cache is tolerated; a configured name is then used
                // without checking that it exists.
                domainCache = new ManagedDomainCache(context);
            }
            catch (Exception)
            {
                domainCache = null;
            }

            // Domain DN is specified in the configuration?
            if (!string.IsNullOrEmpty(configElement.DefaultDomain.Name))
            {
                // The configured domain exists?
                string defaultDomain = configElement.DefaultDomain.Name;
                if (domainCache != null)
                {
                    try
                    {
                        domainCache.GetDomain(defaultDomain);
                    }
                    catch (InvalidDomainException exception)
                    {
                        string warningMessage = string.Format(CultureInfo.CurrentCulture, Strings.ErrorUseDefaultDomainTemplate, defaultDomain);
                        LogMessageWrapperException logException = new LogMessageWrapperException(warningMessage, exception);
                        Logger.Log(MessageType.Warning, logException);
                        // A configured domain that is not managed is logged as a warning and
                        // dropped instead of breaking sign-in.
                        return null;
                    }
                }
                return defaultDomain;
            }

            // Let's see if there's only one managed domain.
            // So we can logon to that domain directly.
            if (domainCache == null)
            {
                return null;
            }

            IList<ManagedDomain> domains = domainCache.GetDomains(false);
            // A default is guessed only when exactly one domain is managed; with none or several
            // the choice would be ambiguous.
            if (domains.Count != 1)
            {
                return null;
            }

            ManagedDomain domain = domains[0];
            // A single managed domain that is not connected is not used as the default.
            if (domain.Status != ADM_MANAGEDDOMAINSTATUS_ENUM.ADM_MANAGEDDOMAINSTATUS_OPERATING)
            {
                return null;
            }
            return domain.Name;
        }

        private static string[] GetPropertyNames(SignInOptionsElement configElement)
        {
            // Names are compared ignoring case, so "mail" and "Mail" count as one property.
            HashSet<string> propertyNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

            foreach (PropertyNameElement propertyNameElement in configElement.UsernameProperties)
            {
                propertyNames.Add(propertyNameElement.PropertyName);
            }

            return propertyNames.ToArray();
        }

        private static string GetUsernameExampleText(SignInOptionsElement configElement, string defaultDomain)
        {
            // Configured example text wins over both built-in texts.
            if (configElement.ExampleText.Enabled)
            {
                return configElement.ExampleText.Text;
            }

            return defaultDomain == null
                ? Strings.UserNameExample
                : Strings.UserNameWithDefaultDomainExample;
        }
    }

    public class ValidateCredentialOptions
    {
        private UsernameOptions usernameOptions;
        private SecurityQuestionOptions securityQuestionOption;

        public UsernameOptions UsernameOptions
        {
            get { return usernameOptions; }
            set { usernameOptions = value; }
        }

        public SecurityQuestionOptions SecurityQuestionOption
        {
            get { return securityQuestionOption; }
            set { securityQuestionOption = value; }
        }

    }
}
