/*
 * Mirrors a SignInOptionsElement as editable properties: the default domain, the example text, an
 * ordered list of user name properties and the page sub-header. Load copies the element into the
 * properties and wraps each user name property element in its own property settings. Save writes
 * the values back and rebuilds the element's user name list from those settings, and IsModified
 * compares the two. The configuration object has to be bound to a SignInOptionsElement before
 * Load, Save or IsModified, each of which starts with a null check. LoadDataFromService can then
 * resolve the display names of the loaded properties.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Daldalio.Adaxes.Web.Configuration;
using Daldalio.Adaxes.Web.UI.Configuration.Utils;

namespace Daldalio.Adaxes.Web.UI.Configuration.Settings
{
    /// <summary>
    /// Holds the sign-in options of a web interface: the default domain, the example text under the
    /// user name box, the properties a user name may be given in, and the page sub-header.
    /// </summary>
    internal class WebInterfaceSigninSettings : WebInterfaceSettingsImpl
    {
        /// <summary>
        /// Returned as an ICollection; an array seen that way is read-only, so Add, Remove and
        /// Clear throw NotSupportedException.
        /// </summary>
        private static readonly string[] alwaysUsernameProperties = { "sAMAccountName", "userPrincipalName" };

        /// <summary>
        /// Hides the base class field; this class's override of ConfigurationObject stores the
        /// typed element here, and the base ResetToDefault reaches it through that virtual
        /// property.
        /// </summary>
        private SignInOptionsElement configurationObject;

        public WebInterfaceSigninSettings(string configurationType)
            : base(configurationType)
        {
            UsernameProperties = new List<WebInterfacePropertySettings>();
            // Nothing in this class binds the sub-header settings to a configuration object, yet
            // Load and Save call through to them.
            PageSubHeader = new WebInterfacePageSubHeaderSettings(configurationType);
        }

        /// <summary>
        /// Gets the properties a user name is always matched against; they stay in the list.
        /// </summary>
        public ICollection<string> AlwaysUsernameProperties
        {
            get { return alwaysUsernameProperties; }
        }

        public bool DefaultDomainEnabled { get; set; }

        public string DefaultDomain { get; set; }

        public bool ExampleTextEnabled { get; set; }

        public string ExampleText { get; set; }

        public ICollection<WebInterfacePropertySettings> UsernameProperties { get; private set; }

        public WebInterfacePageSubHeaderSettings PageSubHeader { get; private set; }

        public override object ConfigurationObject
        {
            get
            {
                return this.configurationObject;
            }
            set
            {
                // A value of another type becomes null through as and goes to the throw helper;
                // the field is overwritten before that check, so the old element is no longer
                // held.
                this.configurationObject = value as SignInOptionsElement;
                if (this.configurationObject == null)
                {
                    ExceptionThrowHelper.ThrowConfigElementInvalidCastException(
                        typeof(SignInOptionsElement));
                }
            }
        }

        public override bool IsModified()
        {
            ExceptionThrowHelper.ThrowIfConfigElementIsNull(this.configurationObject);

            // Domain names compare case-insensitively, and a null DefaultDomain counts as empty;
            // example text compares ordinally, with null as empty on both sides. The user name
            // lists compare in order and case-insensitively, so sAMAccountName, mail against mail,
            // sAMAccountName counts as modified.
            return DefaultDomainEnabled != configurationObject.DefaultDomain.GetEnabled()
                || !String.Equals(DefaultDomain ?? String.Empty, configurationObject.DefaultDomain.Name, StringComparison.OrdinalIgnoreCase)
                || ExampleTextEnabled != configurationObject.ExampleText.Enabled
                || !String.Equals(ExampleText ?? String.Empty, configurationObject.ExampleText.Text ?? String.Empty, StringComparison.Ordinal)
                || !UsernameProperties.Select(p => p.Name).SequenceEqual(
                    configurationObject.UsernameProperties.Cast<PropertyNameElement>().Select(p => p.PropertyName),
                    StringComparer.OrdinalIgnoreCase)
                || PageSubHeader.IsModified();
        }

        public override void Load()
        {
            ExceptionThrowHelper.ThrowIfConfigElementIsNull(this.configurationObject);

            DefaultDomainEnabled = configurationObject.DefaultDomain.GetEnabled();
            DefaultDomain = configurationObject.DefaultDomain.Name;
            ExampleTextEnabled = configurationObject.ExampleText.Enabled;
            ExampleText = configurationObject.ExampleText.Text;

            // Cleared first so a reload replaces the list instead of appending to it; each element
            // gets a fresh settings object bound to it and loaded.
            UsernameProperties.Clear();
            foreach (PropertyNameElement propertyName in configurationObject.UsernameProperties)
            {
                var propertySettings = new WebInterfacePropertySettings(ConfigurationType);
                propertySettings.ConfigurationObject = propertyName;
                propertySettings.Load();
                UsernameProperties.Add(propertySettings);
            }

            PageSubHeader.Load();
        }

        /// <summary>
        /// Resolves the display names of the user name properties from the schema of the
        /// configuration's service.
        /// </summary>
        public void LoadDataFromService()
        {
            // Passes a callback that does nothing; each loaded property then reads its data from
            // the same schema.
            var schema = WebInterfaceConfigurationManager.Instance.GetServiceSchema(ConfigurationType, e => { });
            foreach (var propertySettings in UsernameProperties)
            {
                propertySettings.LoadDataFromService(schema);
            }
        }

        public override void Save()
        {
            ExceptionThrowHelper.ThrowIfConfigElementIsNull(this.configurationObject);

            configurationObject.DefaultDomain.Enabled = DefaultDomainEnabled;
            // A null domain is written as empty, which keeps IsModified's null-to-empty comparison
            // consistent after a save; the example text is written as it is.
            configurationObject.DefaultDomain.Name = DefaultDomain ?? String.Empty;
            configurationObject.ExampleText.Enabled = ExampleTextEnabled;
            configurationObject.ExampleText.Text = ExampleText;

            // The element's list is rebuilt in the settings' order; entries whose configuration
            // object is not a PropertyNameElement are left out.
            configurationObject.UsernameProperties.Clear();
            foreach (WebInterfacePropertySettings propertySettings in UsernameProperties)
            {
                // Each property is saved before its element is taken, so the element added carries
                // the latest values.
                propertySettings.Save();
                var propertyName = propertySettings.ConfigurationObject as PropertyNameElement;
                if (propertyName != null)
                {
                    configurationObject.UsernameProperties.Add(propertyName);
                }
            }

            PageSubHeader.Save();
        }

        public override void CopyTo(object copy)
        {
        }
    }
}
