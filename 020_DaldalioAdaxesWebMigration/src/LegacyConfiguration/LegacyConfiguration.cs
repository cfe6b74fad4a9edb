/*
 * Defines the web interface's settings model on top of System.Configuration. It has a collection
 * of property-name entries keyed by name and an element for photo size. It also has an abstract
 * base whose static helpers read typed values from key/value parameters and fall back to defaults
 * when values are missing or unreadable. The section itself maps most attributes and child
 * elements through the ConfigurationElement indexer. Two comma-delimited lists are handed out as
 * cached copies, and edits to those copies are written back into the stored property before the
 * section is serialized or unmerged. ReadOnlyInstance fetches the section from the application
 * configuration by its fixed path.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Configuration;
using System.Web.UI.WebControls;
using System.Xml;

namespace Daldalio.Adaxes.Web.Migration.LegacyConfiguration
{
    /// <summary>
    /// Holds property-name entries, each written in the configuration file as an "add" element and
    /// identified by its PropertyName value.
    /// </summary>
    [ConfigurationCollection(typeof(PropertyNameElement))]
    public class UsernamePropertiesCollection :
        ConfigurationElementCollection<string, PropertyNameElement>
    {
        /// <summary>
        /// Gets the name used to identify the elements of this collection in the configuration file.
        /// </summary>
        protected override string ElementName
        {
            get
            {
                // Tag used for each item, so entries look like <add ... /> inside the collection's
                // element.
                return "add";
            }
        }

        /// <summary>
        /// The key is the element's PropertyName. A null element is rejected with
        /// ArgumentNullException instead of being given a key.
        /// </summary>
        protected override string GetElementKey(PropertyNameElement element)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }
            return element.PropertyName;
        }
    }

    /// <summary>
    /// Photo display options with three attributes: enabled defaults to false, and width and height
    /// each default to 30 when the attribute is omitted.
    /// </summary>
    public class UserPhotosElement : ConfigurationElement
    {
        [ConfigurationProperty("enabled", DefaultValue = false)]
        public bool Enabled
        {
            // The declared default means the stored value is present even when the attribute is
            // absent, so the unboxing cast has a boolean to read.
            get { return (Boolean)this["enabled"]; }
            set
            {
                this["enabled"] = value;
            }
        }

        [ConfigurationProperty("width", DefaultValue = 30)]
        public int Width
        {
            get
            {
                // base[...] reaches the same property store as this[...] in the other accessors; a
                // file without a width attribute yields 30.
                return (int)base["width"];
            }
            set
            {
                base["width"] = value;
            }
        }

        [ConfigurationProperty("height", DefaultValue = 30)]
        public int Height
        {
            get
            {
                // Same pattern as Width: with no height attribute the value read is the declared
                // default of 30.
                return (int)base["height"];
            }
            set
            {
                base["height"] = value;
            }
        }
    }

    /// <summary>
    /// Base for option classes that are built from a KeyValueConfigurationCollection. Its helpers
    /// share one contract: a null collection or a null or empty name throws, and a missing key
    /// gives the fallback.
    /// </summary>
    public abstract class ValueEditorConfigurationOptions
    {
        /// <summary>
        /// Checks the collection, then the name, then that T is an enum, in that order, and only
        /// then looks up the key. A missing key, an empty value or a value Enum.Parse rejects each
        /// return defaultValue. Example: for a value "Foo" that is not a member name, Enum.Parse
        /// throws ArgumentException, which is caught, and the default comes back.
        /// </summary>
        protected static T GetEnumValue<T>(string parameterName, KeyValueConfigurationCollection parameters, T defaultValue)
        {
            if (parameters == null)
            {
                throw new ArgumentNullException("parameters");
            }
            Daldalio.Adaxes.Utils.ExceptionHelper.ThrowIfNullOrEmpty(parameterName, "parameterName");
            // This check runs before the lookup, so a non-enum T fails even when the key is
            // absent.
            if (!typeof(T).IsEnum)
            {
                throw new ArgumentException("Type given must be an Enum");
            }
            var element = parameters[parameterName];
            if (element == null)
            {
                return defaultValue;
            }
            if (string.IsNullOrEmpty(element.Value))
            {
                return defaultValue;
            }
            try
            {
                // This overload of Enum.Parse is case-sensitive. It also accepts numeric text and
                // comma-joined flag names, so "5" parses even if no member has the value 5.
                return (T)Enum.Parse(typeof(T), element.Value);
            }
            catch (ArgumentException)
            {
                return defaultValue;
            }
        }

        /// <summary>
        /// Unlike the enum helper, this one returns defaultValue only when the key is missing.
        /// </summary>
        protected static string GetStringValue(string parameterName, KeyValueConfigurationCollection parameters, string defaultValue)
        {
            if (parameters == null)
            {
                throw new ArgumentNullException("parameters");
            }
            Daldalio.Adaxes.Utils.ExceptionHelper.ThrowIfNullOrEmpty(parameterName, "parameterName");
            var element = parameters[parameterName];
            if (element == null)
            {
                return defaultValue;
            }
            // A key that is present with an empty value returns that empty string, not the
            // default.
            return element.Value;
        }

        /// <summary>
        /// Falls back to defaultValue when the key is missing or its value is not a boolean
        /// literal.
        /// </summary>
        protected static bool GetBooleanValue(string parameterName, KeyValueConfigurationCollection parameters, bool defaultValue)
        {
            if (parameters == null)
            {
                throw new ArgumentNullException("parameters");
            }
            Daldalio.Adaxes.Utils.ExceptionHelper.ThrowIfNullOrEmpty(parameterName, "parameterName");
            var element = parameters[parameterName];
            if (element == null)
            {
                return defaultValue;
            }
            bool value;
            // Boolean.TryParse ignores case and surrounding whitespace, so " TRUE " gives true.
            // Text such as "1" or "yes" fails to parse and yields the default.
            if (Boolean.TryParse(element.Value, out value))
            {
                return value;
            }
            return defaultValue;
        }

        /// <summary>
        /// Has no default parameter: a missing key or an empty value returns null, so callers must
        /// handle null as well as an array.
        /// </summary>
        protected static string[] GetStringArrayValue(string parameterName, KeyValueConfigurationCollection parameters)
        {
            if (parameters == null)
            {
                throw new ArgumentNullException("parameters");
            }
            Daldalio.Adaxes.Utils.ExceptionHelper.ThrowIfNullOrEmpty(parameterName, "parameterName");
            var element = parameters[parameterName];
            if (element == null)
            {
                return null;
            }
            if (string.IsNullOrEmpty(element.Value))
            {
                return null;
            }
            var converter = new StringArrayConverter();
            // StringArrayConverter splits the comma-separated text into its items, for example
            // "a,b" becomes a two-item array.
            return (string[])converter.ConvertFrom(element.Value);
        }

        /// <summary>
        /// The base implementation returns null, so callers must handle a null result from any
        /// class that does not override this.
        /// </summary>
        public virtual System.Collections.Generic.Dictionary<string, object> GetUrlEncodedParams()
        {
            return null;
        }
    }

    /// <summary>
    /// Root section of the web interface settings. Elements marked IsRequired must appear in the
    /// file, or loading the section fails with a configuration error.
    /// </summary>
    public class WebInterfaceSection : ConfigurationSection
    {
        /// <summary>
        /// The path under which the section is registered and which ReadOnlyInstance uses to look
        /// it up.
        /// </summary>
        public const string SectionName = "daldalio.adaxes/web.ui";

        [ConfigurationProperty("captchaConfiguration", IsRequired = false)]
        public CaptchaConfigurationElement CaptchaConfiguration
        {
            get
            {
                // For properties of element type, the indexer gives back a default element when
                // the file omits it, so this optional element is still an object with default
                // settings.
                return (CaptchaConfigurationElement)this["captchaConfiguration"];
            }
            set
            {
                this["captchaConfiguration"] = value;
            }
        }

        [ConfigurationProperty("directoryGridView", IsRequired = true)]
        public DirectoryGridViewElement DirectoryGridView
        {
            get
            {
                return (DirectoryGridViewElement) this["directoryGridView"];
            }
            set
            {
                this["directoryGridView"] = value;
            }
        }

        [ConfigurationProperty("passwordManagementSettings", IsRequired = false)]
        public PasswordManagementElement PasswordManagementSettings
        {
            get
            {
                return (PasswordManagementElement)this["passwordManagementSettings"];
            }
            set
            {
                this["passwordManagementSettings"] = value;
            }
        }

        [ConfigurationProperty("doNotShowExecutionLogForSucceededOperation")]
        public bool DoNotShowExecutionLogForSucceededOperation
        {
            get { return (bool)this["doNotShowExecutionLogForSucceededOperation"]; }
            set
            {
                this["doNotShowExecutionLogForSucceededOperation"] = value;
            }
        }

        [ConfigurationProperty("manageActiveDirectorySettings", IsRequired = true)]
        public ManageActiveDirectorySettingsElement ManageActiveDirectorySettings
        {
            get
            {
                return (ManageActiveDirectorySettingsElement)this["manageActiveDirectorySettings"];
            }
            set
            {
                this["manageActiveDirectorySettings"] = value;
            }
        }

        [ConfigurationProperty("adaxesConfigurationSetId")]
        public string ConfigurationSetId
        {
            get
            {
                // A missing or empty id is replaced by the empty Guid's text, so callers never
                // receive null or an empty string from this getter.
                var id = (string)this["adaxesConfigurationSetId"];
                if (String.IsNullOrEmpty(id))
                {
                    Guid guid = Guid.Empty;
                    // The empty format string selects the standard hyphenated Guid format, and the
                    // invariant culture keeps the output the same on every locale.
                    return guid.ToString(String.Empty, System.Globalization.CultureInfo.InvariantCulture);
                }
                return id;
            }
            set
            {
                this["adaxesConfigurationSetId"] = value;
            }
        }

        /// <summary>
        /// The default text is turned into a TimeSpan by TimeSpanConverter, giving five minutes
        /// when the attribute is absent.
        /// </summary>
        [ConfigurationProperty("crossPageDataIdleItemLifetime", IsRequired = false, DefaultValue = "00:05:00")]
        [TypeConverter(typeof(TimeSpanConverter))]
        public TimeSpan CrossPageDataIdleItemLifetime
        {
            get
            {
                return (TimeSpan)this["crossPageDataIdleItemLifetime"];
            }
            set
            {
                this["crossPageDataIdleItemLifetime"] = value;
            }
        }

        /// <summary>
        /// Has a getter only; callers change the branding element's own properties rather than
        /// replacing it.
        /// </summary>
        [ConfigurationProperty("brandableUiElement", IsRequired = false, IsDefaultCollection = false)]
        public BrandableUIElement BrandableUIElement
        {
            get
            {
                return (BrandableUIElement)(this["brandableUiElement"]);
            }
        }

        [ConfigurationProperty("useMyPropertiesPageAsDefault", DefaultValue=false)]
        public bool UseMyPropertiesPageAsDefault
        {
            get
            {
                return (bool)this["useMyPropertiesPageAsDefault"];
            }
            set
            {
                this["useMyPropertiesPageAsDefault"] = value;
            }
        }

        [ConfigurationProperty("pageFooterHtml")]
        public ResourceStringElement PageFooterHtml
        {
            get
            {
                return (ResourceStringElement)this["pageFooterHtml"];
            }
            set
            {
                this["pageFooterHtml"] = value;
            }
        }

        [ConfigurationProperty("signinOptions", IsRequired = false)]
        public SignInOptionsElement SignInOptions
        {
            get
            {
                // The "as" cast gives null instead of throwing if the stored value has another
                // type; otherwise it behaves like the direct casts above.
                return this["signinOptions"] as SignInOptionsElement;
            }
            set
            {
                this["signinOptions"] = value;
            }
        }

        [ConfigurationProperty("autologon", IsRequired = false)]
        public AutoLogonElement AutoLogon
        {
            get
            {
                return this["autologon"] as AutoLogonElement;
            }
            set
            {
                this["autologon"] = value;
            }
        }

        [ConfigurationProperty("bruteForceProtection", IsRequired = false)]
        public BruteForceProtection.BruteForceProtectionElement BruteForceProtection
        {
            get
            {
                return this["bruteForceProtection"] as BruteForceProtection.BruteForceProtectionElement;
            }
            set
            {
                this["bruteForceProtection"] = value;
            }
        }

        [ConfigurationProperty("autoStartSearchForSelectObjectDialog", DefaultValue = false)]
        public bool AutoStartSearchForSelectObjectDialog
        {
            get { return (bool)this["autoStartSearchForSelectObjectDialog"]; }
            set { this["autoStartSearchForSelectObjectDialog"] = value; }
        }

        [ConfigurationProperty("supportLink", IsRequired = false)]
        public SupportLinkElement SupportLink
        {
            get
            {
                return this["supportLink"] as SupportLinkElement;
            }
            set
            {
                this["supportLink"] = value;
            }
        }

        [ConfigurationProperty("helpLink", IsRequired = false)]
        public HelpLinkElement HelpLink
        {
            get
            {
                return this["helpLink"] as HelpLinkElement;
            }
            set
            {
                this["helpLink"] = value;
            }
        }

        /// <summary>
        /// The first read copies the stored comma-delimited collection, or an empty one if none is
        /// stored, into a private field. Later reads return that same copy, so a caller's Add or
        /// Remove sets the copy's IsModified flag. IsModified and the commit helpers then detect
        /// and persist that change. Example: the stored value "a,b" gives a copy of two items;
        /// adding "c" marks the copy modified until it is saved.
        /// </summary>
        [ConfigurationProperty("displayNameProperties", DefaultValue = @"")]
        [ConfigurationCollection(typeof(CommaDelimitedStringCollection))]
        [TypeConverter(typeof(CommaDelimitedStringCollectionConverter))]
        public StringCollection DisplayNameProperties
        {
            get
            {
                if (displayNameProperties == null)
                {
                    var displayNamePropertiesRaw = (CommaDelimitedStringCollection)this["displayNameProperties"];
                    if (displayNamePropertiesRaw == null)
                    {
                        displayNamePropertiesRaw = new CommaDelimitedStringCollection();
                    }
                    displayNameProperties = displayNamePropertiesRaw.Clone();
                }
                return displayNameProperties;
            }
            // Private so that only the commit helper can write the cached copy back into the
            // property store.
            private set
            {
                this["displayNameProperties"] = value;
            }
        }

        [ConfigurationProperty("allowedForRedirectionHosts", DefaultValue = @"")]
        [ConfigurationCollection(typeof(CommaDelimitedStringCollection))]
        [TypeConverter(typeof(CommaDelimitedStringCollectionConverter))]
        public StringCollection AllowedForRedirectionHosts
        {
            get
            {
                // Same lazy-copy pattern as DisplayNameProperties; the local variable keeps that
                // property's name but holds the redirection host list.
                if (allowedForRedirectionHosts == null)
                {
                    var displayNamePropertiesRaw = (CommaDelimitedStringCollection)this["allowedForRedirectionHosts"];
                    if (displayNamePropertiesRaw == null)
                    {
                        displayNamePropertiesRaw = new CommaDelimitedStringCollection();
                    }
                    allowedForRedirectionHosts = displayNamePropertiesRaw.Clone();
                }
                return allowedForRedirectionHosts;
            }
            private set
            {
                this["allowedForRedirectionHosts"] = value;
            }
        }

        [ConfigurationProperty("allowIFrameEmbedding", DefaultValue = false)]
        public bool AllowIFrameEmbedding
        {
            get
            {
                return (Boolean)this["allowIFrameEmbedding"];
            }
            set
            {
                this["allowIFrameEmbedding"] = value;
            }
        }

        [ConfigurationProperty("searchComponent", IsRequired = true)]
        public SearchComponentElement SearchComponent
        {
            get
            {
                return (SearchComponentElement)this["searchComponent"];
            }
            set
            {
                this["searchComponent"] = value;
            }
        }

        [ConfigurationProperty("homeComponent", IsRequired = true)]
        public HomeComponentElement HomeComponent
        {
            get
            {
                return (HomeComponentElement)this["homeComponent"];
            }
            set
            {
                this["homeComponent"] = value;
            }
        }

        [ConfigurationProperty("reportsComponent", IsRequired = true)]
        public ReportsComponentElement ReportsComponent
        {
            get
            {
                return (ReportsComponentElement)this["reportsComponent"];
            }
            set
            {
                this["reportsComponent"] = value;
            }
        }

        [ConfigurationProperty("myFavoritesComponent", IsRequired = true)]
        public ComponentElement MyFavoritesComponent
        {
            get
            {
                return (ComponentElement)this["myFavoritesComponent"];
            }
            set
            {
                this["myFavoritesComponent"] = value;
            }
        }

        [ConfigurationProperty("basketComponent", IsRequired = true)]
        public ComponentElement BasketComponent
        {
            get
            {
                return (ComponentElement)this["basketComponent"];
            }
            set
            {
                this["basketComponent"] = value;
            }
        }

        [ConfigurationProperty("myPropertiesComponent", IsRequired = true)]
        public ComponentElement MyPropertiesComponent
        {
            get
            {
                return (ComponentElement)this["myPropertiesComponent"];
            }
            set
            {
                this["myPropertiesComponent"] = value;
            }
        }

        [ConfigurationProperty("myTeamComponent", IsRequired = true)]
        public ComponentElement MyTeamComponent
        {
            get
            {
                return (ComponentElement)this["myTeamComponent"];
            }
            set
            {
                this["myTeamComponent"] = value;
            }
        }

        [ConfigurationProperty("myDepartmentComponent", IsRequired = true)]
        public ComponentElement MyDepartmentComponent
        {
            get
            {
                return (ComponentElement)this["myDepartmentComponent"];
            }
            set
            {
                this["myDepartmentComponent"] = value;
            }
        }

        [ConfigurationProperty("myManagedObjectsComponent", IsRequired = true)]
        public ComponentElement MyManagedObjectsComponent
        {
            get
            {
                return (ComponentElement)this["myManagedObjectsComponent"];
            }
            set
            {
                this["myManagedObjectsComponent"] = value;
            }
        }

        [ConfigurationProperty("approvalsComponent", IsRequired = true)]
        public ComponentElement ApprovalsComponent
        {
            get
            {
                return (ComponentElement)this["approvalsComponent"];
            }
            set
            {
                this["approvalsComponent"] = value;
            }
        }

        [ConfigurationProperty ("mySettingsComponent", IsRequired = true)]
        public ComponentElement MySettingsComponent
        {
            get
            {
                return (ComponentElement)this["mySettingsComponent"];
            }
            set
            {
                this["mySettingsComponent"] = value;
            }
        }

        [ConfigurationProperty ("passwordSelfServiceComponent")]
        public PasswordSelfServiceComponentElement PasswordSelfServiceComponent
        {
            get
            {
                return (PasswordSelfServiceComponentElement)this["passwordSelfServiceComponent"];
            }
            set
            {
                this["passwordSelfServiceComponent"] = value;
            }
        }

        public WebInterfaceSection()
        {

        }

        /// <summary>
        /// The base check only sees stored property values, so edits still sitting in the cached
        /// copies are checked first. Without this, a changed list alone would not mark the section
        /// as modified, and saving could skip it.
        /// </summary>
        protected override bool IsModified()
        {
            if (displayNameProperties != null && displayNameProperties.IsModified)
            {
                return true;
            }
            if (allowedForRedirectionHosts != null && allowedForRedirectionHosts.IsModified)
            {
                return true;
            }
            return base.IsModified();
        }

        protected override bool SerializeElement(XmlWriter writer, bool serializeCollectionKey)
        {
            // Commits both cached lists before writing, so the XML output holds the edited lists
            // rather than the values originally loaded.
            EnsureDisplayNamePropertiesAreCommitted();
            EnsureAllowedForRedirectionHostsAreCommitted();
            return base.SerializeElement(writer, serializeCollectionKey);
        }

        /// <summary>
        /// Unmerge writes out the source's values that differ from the parent's. Both sides commit
        /// their cached lists first, so the comparison and the output reflect pending list edits.
        /// </summary>
        protected override void Unmerge(ConfigurationElement sourceElement, ConfigurationElement parentElement, ConfigurationSaveMode saveMode)
        {
            var source = sourceElement as WebInterfaceSection;
            var parent = parentElement as WebInterfaceSection;
            if (source != null)
            {
                source.EnsureDisplayNamePropertiesAreCommitted();
                source.EnsureAllowedForRedirectionHostsAreCommitted();
            }
            if (parent != null)
            {
                parent.EnsureDisplayNamePropertiesAreCommitted();
                parent.EnsureAllowedForRedirectionHostsAreCommitted();
            }
            base.Unmerge(sourceElement, parentElement, saveMode);
        }

        private void EnsureDisplayNamePropertiesAreCommitted()
        {
            // Writes back only when the copy has changed, so an untouched list leaves the stored
            // property as it was.
            if (displayNameProperties != null && displayNameProperties.IsModified)
            {
                DisplayNameProperties = displayNameProperties;
            }
        }

        private void EnsureAllowedForRedirectionHostsAreCommitted()
        {
            if (allowedForRedirectionHosts != null && allowedForRedirectionHosts.IsModified)
            {
                AllowedForRedirectionHosts = allowedForRedirectionHosts;
            }
        }

        /// <summary>
        /// Stay null until the matching getter is first read. A null field means there are no
        /// pending edits for IsModified or the commit helpers to handle.
        /// </summary>
        private CommaDelimitedStringCollection displayNameProperties;
        private CommaDelimitedStringCollection allowedForRedirectionHosts;

        /// <summary>
        /// Each call asks ConfigurationManager for the section by SectionName. The result is null
        /// when the configuration has no such section. A section obtained this way is read-only, so
        /// the property setters throw a configuration error on it.
        /// </summary>
        public static WebInterfaceSection ReadOnlyInstance
        {
            get
            {
                return (WebInterfaceSection) ConfigurationManager.GetSection(SectionName);
            }
        }
    }
}
