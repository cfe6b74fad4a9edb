/*
 * Mutable, abstract bag of values used to create a WebUIConfiguration. It holds a name, a nullable
 * enabled flag, one slot per settings group, advanced parameters and translation overrides. Every
 * property has a public getter and setter, and every field starts unset. WebUIConfiguration's
 * constructor replaces each null settings group with its own fallback, turns a null array of
 * advanced parameters into an empty one, and rejects a null or empty Name. Subclasses report which
 * configuration type they describe.
 */
using Daldalio.Adaxes.Web.Common.Utils.Localization;

namespace Daldalio.Adaxes.Web.Common.Configuration
{
	//NOTE: This type cannot be implemented as a set of interfaces, e.g. IHaveName, IContainAppearanceSettings, ... etc.,
	//      because it cannot be accepted by JSON serializer as a write-only field.
	public abstract class WebUIConfigurationParameters
	{
		private string name;
		/// <summary>
		/// Nullable so that a missing value can be told apart from false; WebUIConfiguration treats
		/// null as disabled.
		/// </summary>
		private bool? enabled;
		private SignInAutoLogonSettings signInAutoLogonSettings;
		private SignInBruteForceProtectionSettings signInBruteForceProtectionSettings;
		private SignInUsernameSettings signInUsernameSettings;
		private SignInPageCustomizationSettings signInPageCustomizationSettings;
		private AccessControlSettings accessControlForWebServers;
		private DesignLogoSettings designLogoSettings;
		private DesignFaviconSettings designFaviconSettings;
		private DesignColorsSettings designColorsSettings;
		private HelpSupportLinkSettings helpSupportLinkSettings;
		/// <summary>
		/// WebUIConfiguration's constructor receives its translations as a separate
		/// TranslationCollection argument rather than from this array.
		/// </summary>
		private TranslationOverrides[] translations;
		/// <summary>
		/// Null is accepted here; WebUIConfiguration wraps an empty array in that case.
		/// </summary>
		private AdvancedParameter[] advancedParameters;

		public abstract WebUIConfigurationType ConfigurationType { get; }

		/// <summary>
		/// Virtual so a subclass can change how the name is read or stored; an empty value is
		/// rejected only later, by WebUIConfiguration's constructor.
		/// </summary>
		public virtual string Name
		{
			get { return this.name; }
			set { this.name = value; }
		}
		public bool? Enabled
		{
			get { return this.enabled; }
			set { this.enabled = value; }
		}
		public SignInAutoLogonSettings SignInAutoLogonSettings
		{
			get { return this.signInAutoLogonSettings; }
			set { this.signInAutoLogonSettings = value; }
		}
		public SignInBruteForceProtectionSettings SignInBruteForceProtectionSettings
		{
			get { return this.signInBruteForceProtectionSettings; }
			set { this.signInBruteForceProtectionSettings = value; }
		}
		public SignInUsernameSettings SignInUsernameSettings
		{
			get { return this.signInUsernameSettings; }
			set { this.signInUsernameSettings = value; }
		}
		public SignInPageCustomizationSettings SignInPageCustomizationSettings
		{
			get { return this.signInPageCustomizationSettings; }
			set { this.signInPageCustomizationSettings = value; }
		}
		public AccessControlSettings AccessControlForWebServers
		{
			get { return this.accessControlForWebServers; }
			set { this.accessControlForWebServers = value; }
		}
		public DesignLogoSettings DesignLogoSettings
		{
			get { return this.designLogoSettings; }
			set { this.designLogoSettings = value; }
		}

		public DesignFaviconSettings DesignFaviconSettings
		{
			get { return this.designFaviconSettings; }
			set { this.designFaviconSettings = value; }
		}

		public DesignColorsSettings DesignColorsSettings
		{
			get { return this.designColorsSettings; }
			set { this.designColorsSettings = value; }
		}
		public HelpSupportLinkSettings HelpSupportLinkSettings
		{
			get { return this.helpSupportLinkSettings; }
			set { this.helpSupportLinkSettings = value; }
		}

		public AdvancedParameter[] AdvancedParameters
		{
			get { return this.advancedParameters; }
			set { this.advancedParameters = value; }
		}

		public TranslationOverrides[] Translations
		{
			get { return this.translations; }
			set { this.translations = value; }
		}

		/// <summary>
		/// Protected and empty, so instances come only from subclasses and start with every value
		/// unset.
		/// </summary>
		protected WebUIConfigurationParameters()
		{
		}
	}
}
