using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Configuration;
using System.Globalization;
using System.Xml;

namespace Daldalio.Adaxes.Web.Configuration
{
// ReSharper disable TypeMemberModifierHideByKeyword
	/// <summary>
	/// Exposes Adaxes Web Interface configuration settings to external clients.
	/// </summary>
	public class WebInterfaceSection : ConfigurationSection
	{
		/// <summary>
		/// Name under which the section is looked up in the application configuration file.
		/// </summary>
		public const string SectionName = "daldalio.adaxes/web.ui";
		/// <summary>
		/// Writable copies of the comma-delimited attributes, created on first read. Edits made to
		/// them reach the section only through the Ensure...AreCommitted methods.
		/// </summary>
		private CommaDelimitedStringCollection displayNameProperties;
		private CommaDelimitedStringCollection allowedForRedirectionHosts;

		/// <summary>
		/// The base check sees only stored property values, not edits made to the cached copies.
		/// Without these checks a save would treat the section as unchanged and skip writing it.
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

		/// <summary>
		/// Commit the cached copies first so the written XML carries the edited lists, not the
		/// values loaded from the file.
		/// </summary>
		protected override bool SerializeElement(XmlWriter writer, bool serializeCollectionKey)
		{
			EnsureDisplayNamePropertiesAreCommitted();
			EnsureAllowedForRedirectionHostsAreCommitted();
			return base.SerializeElement(writer, serializeCollectionKey);
		}

		/// <summary>
		/// Unmerge compares this section with its parent to decide which attributes to write. Both
		/// sides must hold committed lists, or pending edits on either side would be left out of
		/// the comparison.
		/// </summary>
		protected override void Unmerge(ConfigurationElement sourceElement, ConfigurationElement parentElement, ConfigurationSaveMode saveMode)
		{
			// ReSharper disable SuspiciousTypeConversion.Global
			var source = sourceElement as WebInterfaceSection;
			var parent = parentElement as WebInterfaceSection;
			// ReSharper restore SuspiciousTypeConversion.Global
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

		/// <summary>
		/// Returns a configuration section for ReadOnly purpose.
		/// </summary>
		public static WebInterfaceSection ReadOnlyInstance
		{
			get
			{
				// A section obtained this way is read-only at run time, so its setters throw;
				// editing and saving needs a section opened from a Configuration object.
				return (WebInterfaceSection)ConfigurationManager.GetSection(SectionName);
			}
		}

		/// <summary>
		/// Gets or sets captha verification settings.
		/// </summary>
		[ConfigurationProperty("captchaConfiguration", IsRequired = false)]
		public CaptchaConfigurationElement CaptchaConfiguration
		{
			get { return (CaptchaConfigurationElement)this["captchaConfiguration"]; }
			set { this["captchaConfiguration"] = value; }
		}

		/// <summary>
		/// Gets or sets Web Directory Browser settings.
		/// </summary>
		[ConfigurationProperty("directoryGridView", IsRequired = true)]
		public DirectoryGridViewElement DirectoryGridView
		{
			// IsRequired = true makes loading fail when the element is absent from the file;
			// non-required elements still read as default instances.
			get { return (DirectoryGridViewElement)this["directoryGridView"]; }
			set { this["directoryGridView"] = value; }
		}

		/// <summary>
		/// Gets or sets password management settings.
		/// </summary>
		[ConfigurationProperty("passwordManagementSettings", IsRequired = false)]
		public PasswordManagementElement PasswordManagementSettings
		{
			get { return (PasswordManagementElement)this["passwordManagementSettings"]; }
			set { this["passwordManagementSettings"] = value; }
		}

		/// <summary>
		/// Gets or sets a value indicating whether execution log should not be shown for successfully executed operations.
		/// </summary>
		[ConfigurationProperty("doNotShowExecutionLogForSucceededOperation")]
		public bool DoNotShowExecutionLogForSucceededOperation
		{
			// No default is declared, so an absent attribute reads as false.
			get { return (bool)this["doNotShowExecutionLogForSucceededOperation"]; }
			set { this["doNotShowExecutionLogForSucceededOperation"] = value; }
		}

		/// <summary>
		/// Gets or sets a set of manage AD related settings.
		/// </summary>
		[ConfigurationProperty("manageActiveDirectorySettings", IsRequired = true)]
		public ManageActiveDirectorySettingsElement ManageActiveDirectorySettings
		{
			get { return (ManageActiveDirectorySettingsElement)this["manageActiveDirectorySettings"]; }
			set { this["manageActiveDirectorySettings"] = value; }
		}

		/// <summary>
		/// Gets or sets the Adaxes Server Configuration Set ID.
		/// </summary>
		[ConfigurationProperty("adaxesConfigurationSetId")]
		public string ConfigurationSetId
		{
			get 
			{
				var configurationSetId = (string)this["adaxesConfigurationSetId"];
				// A missing attribute and an empty attribute are handled alike, so this getter
				// never returns null or an empty string.
				if (string.IsNullOrEmpty(configurationSetId))
				{
					// If no set ID is configured, use empty set ID
					return Guid.Empty.ToString(string.Empty, CultureInfo.InvariantCulture);
				}

				return configurationSetId;
			}
			set { this["adaxesConfigurationSetId"] = value; }
		}

		/// <summary>
		/// Gets or sets the idle time to keep data.
		/// </summary>
		[ConfigurationProperty("crossPageDataIdleItemLifetime", IsRequired = false, DefaultValue = "00:05:00")]
		[TypeConverter(typeof(TimeSpanConverter))]
		public TimeSpan CrossPageDataIdleItemLifetime
		{
			// The text is parsed by TimeSpanConverter as hours:minutes:seconds, so the default
			// "00:05:00" gives five minutes.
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
		/// Gets a property name collection of display name properties.
		/// </summary>
		[ConfigurationProperty("displayNameProperties", DefaultValue = "")]
		[ConfigurationCollection(typeof(CommaDelimitedStringCollection))]
		[TypeConverter(typeof(CommaDelimitedStringCollectionConverter))]
		public StringCollection DisplayNameProperties
		{
			get
			{
				// Cache on first access so repeated reads return the same instance and edits to it
				// accumulate.
				if (displayNameProperties == null)
				{
					CommaDelimitedStringCollection tempProperties = (CommaDelimitedStringCollection)this["displayNameProperties"];
					// Fall back to an empty list so callers never get null.
					if (tempProperties == null)
					{
						tempProperties = new CommaDelimitedStringCollection();
					}
					// Edits go to the copy. The stored value changes only when
					// EnsureDisplayNamePropertiesAreCommitted runs, which serializing and
					// unmerging always do first.
					displayNameProperties = tempProperties.Clone();
				}

				return displayNameProperties;
			}
			// Private so that the commit method is the only path that writes the list back into
			// the section.
			private set
			{
				this["displayNameProperties"] = value;
			}
		}

		/// <summary>
		/// Commits the changes of displayNameProperties (DisplayNameProperties) to the section.
		/// </summary>
		private void EnsureDisplayNamePropertiesAreCommitted()
		{
			// An unmodified copy is not written back, so the stored value is left untouched.
			if (displayNameProperties != null && displayNameProperties.IsModified)
			{
				DisplayNameProperties = displayNameProperties;
			}
		}

		/// <summary>
		/// Gets a property name collection of hosts allowed for redirection.
		/// </summary>
		[ConfigurationProperty("allowedForRedirectionHosts", DefaultValue = "")]
		[ConfigurationCollection(typeof(CommaDelimitedStringCollection))]
		[TypeConverter(typeof(CommaDelimitedStringCollectionConverter))]
		public StringCollection AllowedForRedirectionHosts
		{
			get
			{
				// Same copy-and-commit pattern as DisplayNameProperties: edits here are saved only
				// after EnsureAllowedForRedirectionHostsAreCommitted runs.
				if (allowedForRedirectionHosts == null)
				{
					CommaDelimitedStringCollection tempProperties = (CommaDelimitedStringCollection)this["allowedForRedirectionHosts"];
					if (tempProperties == null)
					{
						tempProperties = new CommaDelimitedStringCollection();
					}
					allowedForRedirectionHosts = tempProperties.Clone();
				}

				return allowedForRedirectionHosts;
			}
			private set
			{
				this["allowedForRedirectionHosts"] = value;
			}
		}

		/// <summary>
		/// Commits the changes of allowedForRedirectionHosts (AllowedForRedirectionHosts) to the section.
		/// </summary>
		private void EnsureAllowedForRedirectionHostsAreCommitted()
		{
			// Writes the copy back only when it was edited.
			if (allowedForRedirectionHosts != null && allowedForRedirectionHosts.IsModified)
			{
				AllowedForRedirectionHosts = allowedForRedirectionHosts;
			}
		}		
		/// <summary>
		/// Gets a brandable UI elements.
		/// </summary>
		[ConfigurationProperty("brandableUiElement", IsRequired = false, IsDefaultCollection = false)]
		public BrandableUIElement BrandableUIElement
		{
			// No setter; when the element is absent the configuration system supplies a default
			// instance rather than null.
			get
			{
				return (BrandableUIElement)this["brandableUiElement"];
			}
		}

        /// <summary>
        /// Gets value indicating that use our properties page
        /// </summary>
        [ConfigurationProperty("useMyPropertiesPageAsDefault", IsRequired = false, DefaultValue = false)]
        public bool UseMyPropertiesPageAsDefault
        {
            get { return (bool)this["useMyPropertiesPageAsDefault"]; }
            set { this["useMyPropertiesPageAsDefault"] = value; }
        }

        /// <summary>
        /// Gets or sets the layout footer.
        /// </summary>
		[ConfigurationProperty("pageFooterHtml")]
		public ResourceStringElement PageFooterHtml
		{
			get { return (ResourceStringElement)this["pageFooterHtml"]; }
			set { this["pageFooterHtml"] = value; }
		}

		/// <summary>
		/// Gets or sets parameters of user logon.
		/// </summary>
		[ConfigurationProperty("signinOptions", IsRequired = false)]
		public SignInOptionsElement SignInOptions
		{
			// The as-cast yields null instead of throwing if the stored value has another type.
			get { return this["signinOptions"] as SignInOptionsElement; }
			set { this["signinOptions"] = value; }
		}

		/// <summary>
		/// Gets or sets parameters of auto logon.
		/// </summary>
		[ConfigurationProperty("autologon", IsRequired = false)]
		public AutoLogonElement AutoLogon
		{
			get { return this["autologon"] as AutoLogonElement; }
			set { this["autologon"] = value; }
		}

		/// <summary>
		/// Gets or sets the tunings of Web Interface brute-force protection.
		/// </summary>
		[ConfigurationProperty("bruteForceProtection", IsRequired = false)]
		public BruteForceProtection.BruteForceProtectionElement BruteForceProtection
		{
			get { return this["bruteForceProtection"] as BruteForceProtection.BruteForceProtectionElement; }
			set { this["bruteForceProtection"] = value; }
		}

		/// <summary>
		/// Start search for of select object dialog automaticaly
		/// </summary>
		[ConfigurationProperty("autoStartSearchForSelectObjectDialog", IsRequired = false, DefaultValue = false)]
		public bool AutoStartSearchForSelectObjectDialog
		{
			get { return (bool)this["autoStartSearchForSelectObjectDialog"]; }
			set { this["autoStartSearchForSelectObjectDialog"] = value; }
		}

		/// <summary>
		/// Gets or sets the 'Submit Ticket' web link.
		/// </summary>
		[ConfigurationProperty("supportLink", IsRequired = false)]
		public SupportLinkElement SupportLink
		{
			get { return this["supportLink"] as SupportLinkElement; }
			set { this["supportLink"] = value; }
		}

		/// <summary>
		/// Gets or sets the 'Help' web link.
		/// </summary>
		[ConfigurationProperty("helpLink", IsRequired = false)]
		public HelpLinkElement HelpLink
		{
			get { return this["helpLink"] as HelpLinkElement; }
			set { this["helpLink"] = value; }
		}

		/// <summary>
		/// Permit load hosted page in iFrame.
		/// </summary>
		[ConfigurationProperty("allowIFrameEmbedding", DefaultValue = false)]
		public bool AllowIFrameEmbedding
		{
			get { return (bool)this["allowIFrameEmbedding"]; }
			set { this["allowIFrameEmbedding"] = value; }
		}
		
		/// <summary>
		/// Gets or sets Search Component settings.
		/// </summary>
		[ConfigurationProperty("searchComponent", IsRequired = true)]
		public SearchComponentElement SearchComponent
		{
			get { return (SearchComponentElement)this["searchComponent"]; }
			set { this["searchComponent"] = value; }
		}

		/// <summary>
		/// Gets or sets Home Component settings.
		/// </summary>
		[ConfigurationProperty("homeComponent", IsRequired = true)]
		public HomeComponentElement HomeComponent
		{
			get { return (HomeComponentElement)this["homeComponent"]; }
			set { this["homeComponent"] = value; }
		}

		/// <summary>
		/// Gets or sets Reports Component settings.
		/// </summary>
		[ConfigurationProperty("reportsComponent", IsRequired = true)]
		public ReportsComponentElement ReportsComponent
		{
			get { return (ReportsComponentElement)this["reportsComponent"]; }
			set { this["reportsComponent"] = value; }
		}

		/// <summary>
		/// Gets or sets My Favorites Component settings.
		/// </summary>
		[ConfigurationProperty("myFavoritesComponent", IsRequired = true)]
		public ComponentElement MyFavoritesComponent
		{
			get { return (ComponentElement)this["myFavoritesComponent"]; }
			set { this["myFavoritesComponent"] = value; }
		}

		/// <summary>
		/// Gets or sets Basket Component settings.
		/// </summary>
		[ConfigurationProperty("basketComponent", IsRequired = true)]
		public ComponentElement BasketComponent
		{
			get { return (ComponentElement)this["basketComponent"]; }
			set { this["basketComponent"] = value; }
		}

		/// <summary>
		/// Gets or sets My Properties Component settings.
		/// </summary>
		[ConfigurationProperty("myPropertiesComponent", IsRequired = true)]
		public ComponentElement MyPropertiesComponent
		{
			get { return (ComponentElement)this["myPropertiesComponent"]; }
			set { this["myPropertiesComponent"] = value; }
		}

		/// <summary>
		/// Gets or sets My Team Component settings.
		/// </summary>
		[ConfigurationProperty("myTeamComponent", IsRequired = true)]
		public ComponentElement MyTeamComponent
		{
			get { return (ComponentElement)this["myTeamComponent"]; }
			set { this["myTeamComponent"] = value; }
		}

		/// <summary>
		/// Gets or sets My Department Component settings.
		/// </summary>
		[ConfigurationProperty("myDepartmentComponent", IsRequired = true)]
		public ComponentElement MyDepartmentComponent
		{
			get { return (ComponentElement)this["myDepartmentComponent"]; }
			set { this["myDepartmentComponent"] = value; }
		}

		/// <summary>
		/// Gets or sets My Managed Objects Component settings.
		/// </summary>
		[ConfigurationProperty("myManagedObjectsComponent", IsRequired = true)]
		public ComponentElement MyManagedObjectsComponent
		{
			get { return (ComponentElement)this["myManagedObjectsComponent"]; }
			set { this["myManagedObjectsComponent"] = value; }
		}

		/// <summary>
		/// Gets or sets Approvals Component settings.
		/// </summary>
		[ConfigurationProperty("approvalsComponent", IsRequired = true)]
		public ComponentElement ApprovalsComponent
		{
			get { return (ComponentElement)this["approvalsComponent"]; }
			set { this["approvalsComponent"] = value; }
		}

		/// <summary>
		/// Gets or sets My Settings Component settings.
		/// </summary>
		[ConfigurationProperty("mySettingsComponent", IsRequired = true)]
		public ComponentElement MySettingsComponent
		{
			get { return (ComponentElement)this["mySettingsComponent"]; }
			set { this["mySettingsComponent"] = value; }
		}

		/// <summary>
		/// Gets or sets Password Self Service Component settings.
		/// </summary>
		[ConfigurationProperty("passwordSelfServiceComponent", IsRequired = false)]
		public PasswordSelfServiceComponentElement PasswordSelfServiceComponent
		{
			get { return (PasswordSelfServiceComponentElement)this["passwordSelfServiceComponent"]; }
			set { this["passwordSelfServiceComponent"] = value; }
		}
// ReSharper restore TypeMemberModifierHideByKeyword
	}
}
