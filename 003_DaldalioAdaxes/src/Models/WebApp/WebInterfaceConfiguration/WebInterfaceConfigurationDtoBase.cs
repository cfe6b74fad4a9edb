using System;
using System.Collections.Generic;

using Daldalio.Adaxes.Models.Directory.DirectoryObjectReference;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.SignIn;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.TopLevelElements;

using StJsonIgnore = System.Text.Json.Serialization.JsonIgnoreAttribute;
using StJsonIgnoreCondition = System.Text.Json.Serialization.JsonIgnoreCondition;

namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration
{
    /// <summary>
    /// The converter picks the concrete subclass from the Type discriminator, so each subclass must
    /// override Type with a distinct value for round-tripping to work.
    /// </summary>
    [System.Text.Json.Serialization.JsonConverter(
		typeof(LegacyPolymorphicJsonConverter<WebInterfaceConfigurationDtoBase, IStronglyTypedWebInterfaceConfiguration>)
	)]
	/// <summary>
	/// Basic members of the WebInterfaceConfigurationDto.
	/// </summary>
	public abstract class WebInterfaceConfigurationDtoBase : IStronglyTypedWebInterfaceConfiguration
    {
		/// <summary>
		/// <inheritdoc cref="IStronglyTypedWebInterfaceConfiguration.Type"/>
		/// </summary>
		[LegacyTypeDiscriminator]
		public abstract WebInterfaceConfigurationType Type { get; }

		/// <summary>
		/// Gets or sets the admin-supplied friendly name of the configuration object.
		/// </summary>
		public virtual string Name { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether the configuration object is enabled or disabled.
		/// </summary>
		public bool? Enabled { get; set; }

		/// <summary>
		/// Gets or sets GUID of built-in object. The expected, but unverified GUID. Cannot be reset to null.
		/// </summary>
		public Guid? InitialBuiltInId { get; set; }

		/// <summary>
		/// Gets or sets descriptive text set by the configuration administrator.
		/// </summary>
		public string Description { get; set; }

		/// <summary>
		/// Gets or sets the access control settings for web servers that communicate with Web Interface.
		/// </summary>
		public AccessControlForServersSettingsDto AccessControlForWebServers { get; set; }

		/// <summary>
		/// Gets or sets the settings of automatic user sign-in to the Web Interface.
		/// </summary>
		public AutoLogonSettingsDto AutoLogon { get; set; }

		/// <summary>
		/// Gets or sets the settings of protection from a certain type of attack on Web Interface logon page.
		/// </summary>
		public BruteForceProtectionSettingsDto BruteForceProtection { get; set; }

		/// <summary>
		/// Gets or sets the settings of Web Interface login page.
		/// </summary>
		public SignInUsernameSettingsDto SignInUsernameSettings { get; set; }

		/// <summary>
		/// Gets or sets the settings customizing Web Interface login page.
		/// </summary>
		public SignInPageCustomizationDto SignInPageCustomization { get; set; }

		/// <summary>
		/// Gets or sets the logo settings.
		/// </summary>
		public LogoSettingsDto Logo { get; set; }

		/// <summary>
		/// Gets or sets the favicon settings.
		/// </summary>
		public FaviconSettingsDto Favicon { get; set; }

		/// <summary>
		/// Gets or sets the theme / color settings.
		/// </summary>
		public ColorsSettingsDto Colors { get; set; }

		/// <summary>
		/// Gets or sets the URLs of Help and Support links.
		/// </summary>
		public HelpSupportLinkSettingsDto HelpAndSupportLinks { get; set; }

		/// <summary>
		/// Gets or sets the advanced parameters, storing additional settings of the Web Interface.
		/// </summary>
		public AdvancedParameterDto[] AdvancedParameters { get; set; }

		/// <summary>
		/// Gets or sets a collection of overrides of UI strings.
		/// </summary>
		public TranslationOverridesDto[] Translations { get; set; }

		/// <summary>
		/// Gets or sets listing of references to AD objects. Key is an ObjectId of the corresponding object.
		/// </summary>
		[StJsonIgnore(Condition = StJsonIgnoreCondition.WhenWritingNull)]
		public Dictionary<DirectoryObjectKey, ReferencedObjectInfoDto> ReferencedObjects { get; set; }
	}
}
