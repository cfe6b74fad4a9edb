using System;

using WebInterfaceConfiguration = Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration;

namespace Daldalio.Adaxes.Management
{
	/// <summary>
	/// Defines common constant values used by the Adaxes Web Interface.
	/// </summary>
	public static class WebInterfaceConstants
	{
		#region Configurations' and build in object classes' constant definitions

		/// <summary>
		/// Name of the built-in ADM-WIGroupingConfiguration configuration responsible for '/oauth2/common/signin' page.
		/// </summary>
        public const string CommonSignInConfigurationName = "CommonSignIn";

		/// <summary>
		/// Name of the built-in ADM-WIGroupingConfiguration configuration responsible for 'My Account' and 'Login' pages.
		/// </summary>
        public const string SelfServiceConfigurationName = "SelfService";

		/// <summary>
		/// Id of the built-in ADM-WIGroupingConfiguration configuration responsible for Management Console.
		/// </summary>
        public static readonly Guid AdminConfigurationId = new Guid("47174828-BD8C-4113-B1E8-E8FBAA9EFD1A");

		/// <summary>
		/// Id of the built-in ADM-WIGroupingConfiguration configuration responsible for Help Desk Console.
		/// </summary>
        public static readonly Guid HelpDeskConfigurationId = new Guid("8A7D7DF9-6C57-44C5-B55C-434551B2DD3E");

		/// <summary>
		/// Id of the built-in ADM-WIGroupingConfiguration configuration responsible for 'My Account' and 'Login' pages.
		/// </summary>
        public static readonly Guid SelfServiceConfigurationId = new Guid("3B18BB14-BFAD-4B71-ACDF-98DC3D664521");

		/// <summary>
		/// Id of the built-in ADM-WIGroupingConfiguration configuration responsible for '/oauth2/common/signin' page.
		/// </summary>
        public static readonly Guid CommonSignInPageBuiltInConfigurationId = new Guid("F3921FD4-6872-431A-8B2A-B218E7AA4D1F");

		/// <summary>
		/// Id of the built-in ADM-WIGroupingConfiguration configuration responsible for Management Console.
		/// </summary>
        public static readonly Guid AdminBuiltInConfigurationId = new Guid("D6556EA0-73D2-4516-B579-ED098699FB2F");

		/// <summary>
		/// Id of the built-in ADM-WIGroupingConfiguration configuration responsible for Help Desk Console.
		/// </summary>
        public static readonly Guid HelpDeskBuiltInConfigurationId = new Guid("28A485A3-FF05-4E1E-95FD-DE8B00A8EC3F");

        /// <summary>
        /// Id of the built-in ADM-WIGroupingConfiguration configuration responsible for 'My Account' and 'Login' pages.
        /// </summary>
        public static readonly Guid SelfServiceBuiltInConfigurationId = new Guid("19DB64F5-F6D7-4C43-A424-DF60B0531156");

		/// <summary>
		/// Common Name of the object class for 'My Account' page.
		/// </summary>
		public const string MyAccountObjectClassName = "adm-WebUIMyAccount";

		#endregion // Configurations' and build in object classes' constant definitions

		#region Web Interface Constants


        /// <summary>
        /// URL to the support page of the Web UI.
        /// </summary>        
        public const string SupportPageUrl = "#/Support";


        #region Well known fields prefix.

        /// <summary>
        /// Prefix of the target interface well known fields.
        /// </summary>
        public const string WkFieldPrefix = "wkfield-";

        /// <summary>
        /// Name of the address well known field.
        /// </summary>
        public const string AddressWkField = WkFieldPrefix + "address";

        /// <summary>
        /// Name of the password expiration well known field.
        /// </summary>
        public const string PasswordExpirationWkField = WkFieldPrefix + "passwordExpiration";

        /// <summary>
        /// Name of the show create mailbox form well known field.
        /// </summary>
        public const string ShowCreateMailboxFormWkField = WkFieldPrefix + "showCreateMailboxForm";

        /// <summary>
        /// Name of the computer role well known field.
        /// </summary>
        public const string ComputerRoleWkField = WkFieldPrefix + "computerRole";

        /// <summary>
        /// Name of the principal can join computer well know field.
        /// </summary>
        public const string PrincipalCanJoinComputerWkField = WkFieldPrefix + "principalCanJoinComputer";

        /// <summary>
        /// Name of the create computer options well known field.
        /// </summary>
        public const string CreateComputerOptionsWkField = WkFieldPrefix + "createComputerOptions";

        /// <summary>
        /// Name of the forest name well known field.
        /// </summary>
        public const string ForestNameWkField = WkFieldPrefix + "forestName";

        /// <summary>
        /// Name of the forest functional level well known field.
        /// </summary>
        public const string ForestFunctionalLevelWkField = WkFieldPrefix + "forestFunctionalLevel";

        /// <summary>
        /// Name of the domain functional level well known field.
        /// </summary>
        public const string DomainFunctionalLevelWkField = WkFieldPrefix + "domainFunctionalLevel";

        #endregion Well known fields prefix.

        #region Advanced parameters names.

        /// <summary>
        /// Advanced parameter name determines whether IFrame embedding for Web IInterface is allowed.
        /// The parameter is common for all Web Interface.
        /// </summary>
        public const string AdvParamNameIFrameEmbeddingAllowed = "Security.IFrameEmbeddingAllowed";

        /// <summary>
        /// Advanced parameter name determines whether sensibke data encryption is enabled (such as self-service pin secret and pin code state).
        /// The parameter is common for all Web Interface.
        /// </summary>
        public const string AdvParamNameEncryptSensitiveDataEnabled = "Security.EncryptSensitiveDataEnabled";

        /// <summary>
        /// Advanced parameter name determines the lifetime (in seconds) of auth ticket.
        /// The parameter is common for all Web Interface.
        /// </summary>
        public const string AdvParamNameAuthTicketLifeTime = "Security.AuthTicketLifeTime";

        /// <summary>
        /// Default value for auth ticket lifetime advanced parameter.
        /// </summary>
        public const int AdvParamNameAuthTicketLifeTimeDefaultValue = 30;

        /// <summary>
        /// Minimal value of the auth ticket lifetime advanced parameter.
        /// </summary>
        public const int AdvParamNameAuthTicketLifeTimeMinValue = 1;

        /// <summary>
        /// Maximal value of the auth ticket lifetime advanced parameter.
        /// </summary>
        public const int AdvParamNameAuthTicketLifeTimeMaxValue = 720;

        /// <summary>
        /// Advanced parameter name determines the lifetime (in seconds) of sign in session.
        /// The parameter is common for all Web Interface.
        /// </summary>
        public const string AdvParamNameSignInSessionLifeTime = "Security.SignInSessionLifeTime";

        /// <summary>
        /// Default value for sign in session lifetime advanced parameter.
        /// </summary>
        public const int AdvParamNameSignInSessionLifeTimeDefaultValue = 10;

        /// <summary>
        /// Minimal value for sign in session lifetime advanced parameter.
        /// </summary>
        public const int AdvParamNameSignInSessionLifeTimeMinValue = 1;

        /// <summary>
        /// Advanced parameter name determines whether requests from Console Web Interface (i.e. from the Management Console and Help) have to be signed.
        /// </summary>
        public const string AdvParamNameRequestSigningEnabled = "Security.RequestSigningEnabled";

        /// <summary>
        /// Advanced parameter name determines hosts to which redirection after the sugn-in and sign-out operations is allowed.
        /// The parameter is common for all Web Interface.
        /// </summary>
        public const string AdvParamNameAllowedForRedirectionHosts = "Security.AllowedForRedirectionHosts";

        /// <summary>
        /// Advanced parameter name determines attributes, values of which are used for the display name calculation in the Web Interface applications.
        /// </summary>
        public const string AdvParamNameDisplayNameProperties= "Common.DisplayNameProperties";

        /// <summary>
        /// Advanced parameter name determines whether my account page have to be shown by default when the user signed-in to the web interface.
        /// </summary>
        public const string AdvParamUseMyPropertiesPageAsDefault = "Common.UseMyPropertiesPageAsDefault";

        #endregion
        #region Captcha configuration constants.

        /// <summary>
        /// Default value of the captcha width.
        /// </summary>
        public const int CaptchaWidthDefault = 310;

        /// <summary>
        /// Default value of the captcha height.
        /// </summary>
        public const int CaptchaHeightDefault = 70;

        /// <summary>
        /// Default value of the font style used to draw captcha image.
        /// </summary>
        public const WebInterfaceConfiguration.TopLevelElements.CaptchaFontStyles FontStyleDefault = WebInterfaceConfiguration.TopLevelElements.CaptchaFontStyles.Regular;

        /// <summary>
        /// Default value of the font family name.
        /// </summary>
        public const string FontFamilyNameDefault = "Times New Roman";

        /// <summary>
        /// Default value of the character set used to create captcha.
        /// </summary>
        public const string CharSetDefault = "abcdefghkmnpqrstuvwxyz23456789";

        /// <summary>
        /// Default value of the captcha length.
        /// </summary>
        public const int CaptchaLengthDefault = 6;

        /// <summary>
        /// Default value of the minimum font size.
        /// </summary>
        public const int MinFontSizeDefault = 30;

        /// <summary>
        /// Default value of the maximum font size.
        /// </summary>
        public const int MaxFontSizeDefault = 50;

        /// <summary>
        /// Default value of the noise lines during.
        /// </summary>
        public const int NoiseLinesCountDefault = 5;

        /// <summary>
        /// Default value of the noise level.
        /// </summary>
        public const WebInterfaceConfiguration.TopLevelElements.CaptchaNoiseLevel NoiseLevelDefault = WebInterfaceConfiguration.TopLevelElements.CaptchaNoiseLevel.None;

        /// <summary>
        /// Default value of the distortion level.
        /// </summary>
        public const WebInterfaceConfiguration.TopLevelElements.CaptchaFontDistortions FontDistortionLevelDefault = WebInterfaceConfiguration.TopLevelElements.CaptchaFontDistortions.None;

        /// <summary>
        /// Default value of the vertical wave amplitude.
        /// </summary>
        public const int VerticalWaveAmplitudeDefault = 10;

        /// <summary>
        /// Default value of the horizontal wave amplitude.
        /// </summary>
        public const int HorizontalWaveAmplitudeDefault = 5;

        /// <summary>
        /// Default value of the background color in RGB format.
        /// </summary>
        public static readonly int BackgroundColorDefault = Daldalio.Adaxes.Utils.Transform.CreateRgbColorValue(0xFF, 0xFF, 0xFF);

        /// <summary>
        /// Default value of the font color in RGB format.
        /// </summary>
        public static readonly int FontColorDefault = Daldalio.Adaxes.Utils.Transform.CreateRgbColorValue(0x69, 0x69, 0x69);

        /// <summary>
        /// Default value of the color in RGB format used to draw noise lines.
        /// </summary>
        public static readonly int NoiseLinesColorDefault = Daldalio.Adaxes.Utils.Transform.CreateRgbColorValue(0x69, 0x69, 0x69);

        /// <summary>
        /// Default value of the noise color in RGB format.
        /// </summary>
        public static readonly int NoiseColorDefault = Daldalio.Adaxes.Utils.Transform.CreateRgbColorValue(0xEC, 0xEE, 0xF2);

        #endregion
        #endregion // Web Interface Constants
    }
}
