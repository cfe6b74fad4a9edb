/*
 * Abstract base for one web interface configuration. It holds a name, an enabled flag,
 * translations, and settings groups for sign-in, access control, design, help links and advanced
 * parameters. One constructor builds an instance from a WebUIConfigurationParameters bag: it
 * validates the name and translations and puts a default object in place of every settings group
 * left null. The other constructor takes each value from an existing configuration. Subclasses
 * supply the configuration type, display name and bootstrap configuration. After MakeReadOnly, the
 * five settable settings properties throw through EnsureNotReadOnly; the rest are get-only from
 * the start.
 */
using System;
using System.Globalization;
using Newtonsoft.Json;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Common.Configuration.Bootstrap;
using Daldalio.Adaxes.Web.Common.Resources;
using Daldalio.Adaxes.Web.Common.Utils.Localization;

namespace Daldalio.Adaxes.Web.Common.Configuration
{
	public abstract class WebUIConfiguration
	{
		#region Private fields

		private readonly string name;
		private readonly string initialBuiltInConfigurationId;
		private readonly bool enabled;
		/// <summary>
		/// Starts false in both constructors, including the copying one, so a copy of a frozen
		/// configuration can be modified again.
		/// </summary>
		private bool isReadOnly;
		private SignInAutoLogonSettings signInAutoLogonSettings;
		private SignInBruteForceProtectionSettings signInBruteForceProtectionSettings;
		private SignInUsernameSettings signInUsernameSettings;
		private SignInPageCustomizationSettings signInPageCustomizationSettings;
		private AccessControlSettings accessControlForWebServers;
		private DesignLogoSettings designLogoSettings;
		private DesignFaviconSettings designFaviconSettings;
		private DesignColorsSettings designColorsSettings;
		private HelpSupportLinkSettings helpSupportLinkSettings;
		private AdvancedParameters advancedParameters;
		private readonly TranslationCollection translations;

		#endregion

		#region Public abstract members

		public abstract WebUIConfigurationType ConfigurationType { get; }
		public abstract string DisplayName { get; }
		public abstract BootstrapWebUIConfiguration GetBootstrapConfiguration();

		#endregion

		#region Constructors

		/// <summary>
		/// Takes every value from the source by plain assignment; the sign-in settings classes
		/// shown here are reference types, so the copy and the source refer to the same settings
		/// objects.
		/// </summary>
		protected WebUIConfiguration( WebUIConfiguration configuration )
		{
			ExceptionHelper.ThrowIfNull( configuration, "configuration" );

			this.name = configuration.Name;
			this.initialBuiltInConfigurationId = configuration.InitialBuiltInConfigurationId;
			this.enabled = configuration.Enabled;
			this.translations = configuration.Translations;

			this.signInAutoLogonSettings = configuration.SignInAutoLogonSettings;
			this.signInBruteForceProtectionSettings = configuration.SignInBruteForceProtectionSettings;
			this.signInUsernameSettings = configuration.SignInUsernameSettings;
			this.signInPageCustomizationSettings = configuration.SignInPageCustomizationSettings;
			this.accessControlForWebServers = configuration.AccessControlForWebServers;
			this.designLogoSettings = configuration.DesignLogoSettings;
			this.designFaviconSettings = configuration.DesignFaviconSettings;
			this.designColorsSettings = configuration.DesignColorsSettings;
			this.helpSupportLinkSettings = configuration.HelpSupportLinkSettings;
			this.advancedParameters = configuration.AdvancedParameters;
		}

		/// <exception cref="ArgumentException">Name is null or empty.</exception>
		protected WebUIConfiguration( WebUIConfigurationParameters parameters, TranslationCollection translations, string initialBuiltInConfigurationId )
		{
			// The checks run in the order parameters, Name, translations, so a call with an empty
			// name and null translations fails on the name with an ArgumentException for
			// "parameters".
			if ( parameters == null )
			{
				throw new ArgumentNullException( "parameters" );
			}
			if ( String.IsNullOrEmpty( parameters.Name ) )
			{
				throw new ArgumentException( String.Format(
					CultureInfo.CurrentCulture, Strings.ErrorFieldCannotBeEmpty, "Name" ), "parameters" );
			}
			if ( translations == null )
			{
				throw new ArgumentNullException( "translations" );
			}

			this.name = parameters.Name;
			// Stored without validation and may be null.
			this.initialBuiltInConfigurationId = initialBuiltInConfigurationId;
			// Enabled is a nullable bool; comparing it with true turns null into false, so true
			// gives true while null or false gives a disabled configuration.
			this.enabled = ( parameters.Enabled == true );
			this.translations = translations;

			// Each settings group below follows the same rule: use the supplied object when it is
			// not null, otherwise build a fallback.
			if ( parameters.SignInAutoLogonSettings != null )
			{
				this.signInAutoLogonSettings = parameters.SignInAutoLogonSettings;
			}
			else
			{
				// The fallback uses the enum's zero value as the auto logon type.
				this.signInAutoLogonSettings = new SignInAutoLogonSettings( default( ADM_WEBUI_AUTOLOGONTYPE_ENUM ) );
			}

			if ( parameters.SignInBruteForceProtectionSettings != null )
			{
				this.signInBruteForceProtectionSettings = parameters.SignInBruteForceProtectionSettings;
			}
			else
			{
				// A real captcha object is needed because the SignInBruteForceProtectionSettings
				// constructor throws on null captcha settings.
				CaptchaSettings defaultCaptchaSettings = CaptchaSettings.CreateDefault();
				// Fallback: the overall switch and every countermeasure are off, every count is 0,
				// and the question text and answer are null.
				this.signInBruteForceProtectionSettings = new SignInBruteForceProtectionSettings( false, false, 0, false, 0, false,
					0, null, null, false, 0, defaultCaptchaSettings );
			}

			if ( parameters.SignInUsernameSettings != null )
			{
				this.signInUsernameSettings = parameters.SignInUsernameSettings;
			}
			else
			{
				this.signInUsernameSettings = new SignInUsernameSettings( false, null, null, false, null, false );
			}

			if ( parameters.SignInPageCustomizationSettings != null )
			{
				this.signInPageCustomizationSettings = parameters.SignInPageCustomizationSettings;
			}
			else
			{
				// Unlike the other fallbacks, the last two arguments are true, so help/support
				// links and language selection stay enabled when no page customization is given.
				this.signInPageCustomizationSettings = new SignInPageCustomizationSettings( false, null, false, null, true, true );
			}

			if ( parameters.AccessControlForWebServers != null )
			{
				this.accessControlForWebServers = parameters.AccessControlForWebServers;
			}
			else
			{
				// Fallback uses the enum's zero value as the access control type, with both
				// remaining arguments null.
				this.accessControlForWebServers = new AccessControlSettings( default( ADM_WEBUI_ACCESSCONTROLTYPE_ENUM ), null, null );
			}

			if ( parameters.DesignLogoSettings != null )
			{
				this.designLogoSettings = parameters.DesignLogoSettings;
			}
			else
			{
				this.designLogoSettings = new DesignLogoSettings( false, null );
			}

			if ( parameters.DesignFaviconSettings != null )
			{
				this.designFaviconSettings = parameters.DesignFaviconSettings;
			}
			else
			{
				this.designFaviconSettings = new DesignFaviconSettings( null );
			}

			if ( parameters.DesignColorsSettings != null )
			{
				this.designColorsSettings = parameters.DesignColorsSettings;
			}
			else
			{
				// Fallback sets all eight color values to 0.
				this.designColorsSettings = new DesignColorsSettings( 0, 0, 0, 0, 0, 0, 0, 0 );
			}

			if ( parameters.HelpSupportLinkSettings != null )
			{
				this.helpSupportLinkSettings = parameters.HelpSupportLinkSettings;
			}
			else
			{
				this.helpSupportLinkSettings = new HelpSupportLinkSettings( new LinkElementSettings( false, null, null, null, false ),
					new LinkElementSettings( false, null, null, null, false ) );
			}

			// Advanced parameters are always wrapped anew from the array rather than taken as an
			// object; a null array becomes an empty one.
			this.advancedParameters = new AdvancedParameters( parameters.AdvancedParameters ?? new AdvancedParameter[0] );
		}

		#endregion

		#region Public properties

		public string Name
		{
			get { return this.name; }
		}
		public string InitialBuiltInConfigurationId
		{
			get { return this.initialBuiltInConfigurationId; }
		}
		public bool Enabled
		{
			get { return this.enabled; }
		}
		
		public SignInAutoLogonSettings SignInAutoLogonSettings
		{
			get { return this.signInAutoLogonSettings; }
			// Each setter checks the read-only flag first, so after MakeReadOnly an assignment
			// throws InvalidOperationException and the old value stays.
			set { EnsureNotReadOnly(); this.signInAutoLogonSettings = value; }
		}
		public SignInBruteForceProtectionSettings SignInBruteForceProtectionSettings
		{
			get { return this.signInBruteForceProtectionSettings; }
			set { EnsureNotReadOnly(); this.signInBruteForceProtectionSettings = value; }
		}
		public SignInUsernameSettings SignInUsernameSettings
		{
			get { return this.signInUsernameSettings; }
			set { EnsureNotReadOnly(); this.signInUsernameSettings = value; }
		}
		public SignInPageCustomizationSettings SignInPageCustomizationSettings
		{
			get { return this.signInPageCustomizationSettings; }
			set { EnsureNotReadOnly(); this.signInPageCustomizationSettings = value; }
		}
		/// <summary>
		/// No setter: access control, logo, favicon and colors settings can only come from a
		/// constructor.
		/// </summary>
		public AccessControlSettings AccessControlForWebServers
		{
			get { return this.accessControlForWebServers; }
		}
		public DesignLogoSettings DesignLogoSettings
		{
			get { return this.designLogoSettings; }
		}
		public DesignFaviconSettings DesignFaviconSettings
		{
			get { return this.designFaviconSettings; }
		}
		public DesignColorsSettings DesignColorsSettings
		{
			get { return this.designColorsSettings; }
		}
		public HelpSupportLinkSettings HelpSupportLinkSettings
		{
			get { return this.helpSupportLinkSettings; }
			set { EnsureNotReadOnly(); this.helpSupportLinkSettings = value; }
		}

		/// <summary>
		/// Left out of JSON; the array form below is written instead under the name
		/// "advancedParameters".
		/// </summary>
		[ JsonIgnore ]
		public AdvancedParameters AdvancedParameters
		{
			get { return this.advancedParameters; }
		}
		[JsonProperty("advancedParameters")]
		public AdvancedParameter[] AdvancedParametersArray
		{
			// Rebuilt from GetAllParameters on every read; with only a getter, JSON can write it
			// but not set it back.
			get { return this.advancedParameters.GetAllParameters(); }
		}

		public TranslationCollection Translations
		{
			get { return this.translations; }
		}

		#endregion

		#region Public methods

		/// <summary>
		/// Virtual so a subclass can freeze its own state as well; no member clears the flag again.
		/// </summary>
		public virtual void MakeReadOnly()
		{
			this.isReadOnly = true;
		}

		/// <summary>
		/// Throws InvalidOperationException once MakeReadOnly has run; every setter here calls it
		/// before assigning.
		/// </summary>
		protected void EnsureNotReadOnly()
		{
			if ( this.isReadOnly )
			{
				throw new InvalidOperationException( Strings.ErrorInstanceCannotBeModified );
			}
		}

		#endregion
	}
}
