/*
 * Converts sign-in brute-force protection settings between the service's configuration objects and
 * the web-side SignInBruteForceProtectionSettings model, in both directions. Reading builds a
 * CaptchaSettings value first and passes it into the settings constructor together with the scalar
 * fields. Writing copies every field back onto the service objects and then reassigns them through
 * their property setters. Three entry points read the settings, each from a different source, and
 * one writes them back to a web UI configuration. The class holds no state of its own beyond the
 * context passed to its base.
 */
using System;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI;
using Daldalio.Adaxes.Management;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI;
using Daldalio.Adaxes.Web.Core.Utils.DI;

namespace Daldalio.Adaxes.Web.Infrastructure.AdaxesConfiguration.WebUI
{
    /// <summary>
    /// One instance is registered for three service interfaces, so callers reach the same
    /// conversion code through the general, REST API and brute-force-specific converter contracts.
    /// </summary>
    [ServiceRegistration(typeof(ISignInBruteForceProtectionSettingsConverter))]
    [ServiceRegistration(typeof(IConfigurationConverter))]
    [ServiceRegistration(typeof(IRestApiConfigurationConverter))]
    public class SignInBruteForceProtectionSettingsConverter : ConfigurationConverter, ISignInBruteForceProtectionSettingsConverter
    {
        public SignInBruteForceProtectionSettingsConverter(ConfigurationConverterContext context)
            : base(context)
        { }

        /// <summary>
        /// Rejects a null settings object before conversion, because the helper dereferences it
        /// with no check of its own.
        /// </summary>
        public SignInBruteForceProtectionSettings ConvertFromAdmConfiguration(IAdmWebUISignInBruteForceProtectionSettings admSettings)
        {
            if (admSettings == null)
            {
                throw new ArgumentNullException(nameof(admSettings));
            }

            return CreateBruteForceProtectionSettings(admSettings);
        }

        /// <summary>
        /// Reads the settings of a REST API client application into the type-configuration
        /// parameters.
        /// </summary>
        public void ConvertFromAdmConfiguration(IAdmRestApiClientApplication source, WebUITypeConfigurationParameters target)
        {
            if (source == null)
            {
                throw new ArgumentNullException(nameof(source));
            }
            if (target == null)
            {
                throw new ArgumentNullException(nameof(target));
            }

            // This goes through the public overload, so a source whose
            // SignInBruteForceProtectionSettings is null raises ArgumentNullException reported as
            // admSettings, not source.
            target.SignInBruteForceProtectionSettings = ConvertFromAdmConfiguration(source.SignInBruteForceProtectionSettings);
        }

        public override void ConvertFromAdmConfiguration(IAdmWebUIConfiguration source, WebUIConfigurationParameters target)
        {
            if (source == null)
            {
                throw new ArgumentNullException(nameof(source));
            }
            if (target == null)
            {
                throw new ArgumentNullException(nameof(target));
            }

            // This calls the private helper directly, so the argument check in the public overload
            // is not applied to source.SignInBruteForceProtectionSettings here.
            target.SignInBruteForceProtectionSettings = CreateBruteForceProtectionSettings(source.SignInBruteForceProtectionSettings);
        }

        public override void ConvertToAdmConfiguration(WebUIConfigurationParameters source, IAdmWebUIConfiguration target)
        {
            if (source == null)
            {
                throw new ArgumentNullException(nameof(source));
            }
            if (target == null)
            {
                throw new ArgumentNullException(nameof(target));
            }

            // Argument order is swapped for the helper: it takes the service configuration first
            // and the web parameters second.
            WriteSignInBruteForceProtectionSettings(target, source);
        }

        /// <summary>
        /// Builds an immutable web model from the service settings. Both constructors take
        /// positional arguments, so the property order here must match each constructor's parameter
        /// order exactly.
        /// </summary>
        private static SignInBruteForceProtectionSettings CreateBruteForceProtectionSettings(IAdmWebUISignInBruteForceProtectionSettings admSettings)
        {
            // The captcha part is converted first because the outer settings constructor takes it
            // as its last argument.
            IAdmWebUICaptchaSettings captchaSettings = admSettings.CaptchaSettings;
            var captchaSettingsWeb = new CaptchaSettings(captchaSettings.CaptchaWidth,
                                                         captchaSettings.CaptchaHeight,
                                                         captchaSettings.CaptchaLength,
                                                         captchaSettings.BackgroundColor,
                                                         captchaSettings.CharSet,
                                                         captchaSettings.FontDistortionLevel,
                                                         captchaSettings.FontFamilyName,
                                                         captchaSettings.FontStyle,
                                                         captchaSettings.FontColor,
                                                         captchaSettings.MinFontSize,
                                                         captchaSettings.MaxFontSize,
                                                         captchaSettings.NoiseLevel,
                                                         captchaSettings.NoiseColor,
                                                         captchaSettings.NoiseLinesCount,
                                                         captchaSettings.NoiseLinesColor,
                                                         captchaSettings.VerticalWaveAmplitude,
                                                         captchaSettings.HorizontalWaveAmplitude);

            var settingsWeb = new SignInBruteForceProtectionSettings(admSettings.Enabled,
                                                         admSettings.CaptchaEnabled,
                                                         admSettings.CaptchaAttemptsCount,
                                                         admSettings.DelayResponseEnabled,
                                                         admSettings.DelayResponseAttemptsCount,
                                                         admSettings.SecurityQuestionEnabled,
                                                         admSettings.SecurityQuestionAttemptsCount,
                                                         admSettings.SecurityQuestionText,
                                                         admSettings.SecurityQuestionAnswer,
                                                         admSettings.ShowGenericErrorMessageEnabled,
                                                         admSettings.InvalidLoginWarningLimit,
                                                         captchaSettingsWeb);

            return settingsWeb;
        }

        /// <summary>
        /// Copies web settings onto the service configuration. It edits the objects returned by the
        /// getters and then reassigns them, so existing service objects are updated rather than
        /// replaced with new instances.
        /// </summary>
        private static void WriteSignInBruteForceProtectionSettings(IAdmWebUIConfiguration admConfiguration, WebUIConfigurationParameters parameters)
        {
            SignInBruteForceProtectionSettings settings = parameters.SignInBruteForceProtectionSettings;
            // When the web parameters carry no brute-force settings, the target is left untouched,
            // so a partial update does not reset these values.
            if (settings == null)
            {
                return;
            }

            IAdmWebUISignInBruteForceProtectionSettings admSettings = admConfiguration.SignInBruteForceProtectionSettings;

            IAdmWebUICaptchaSettings admCaptcheSettings = admSettings.CaptchaSettings;
            // settings.CaptchaSettings is read without a null check; a settings object with no
            // captcha part fails on the next line.
            CaptchaSettings captchaSettings = settings.CaptchaSettings;
            admCaptcheSettings.CaptchaWidth = captchaSettings.CaptchaWidth;
            admCaptcheSettings.CaptchaHeight = captchaSettings.CaptchaHeight;
            admCaptcheSettings.FontStyle = captchaSettings.FontStyle;
            admCaptcheSettings.FontFamilyName = captchaSettings.FontFamilyName;
            admCaptcheSettings.BackgroundColor = captchaSettings.BackgroundColor;
            admCaptcheSettings.FontColor = captchaSettings.FontColor;
            admCaptcheSettings.NoiseLinesColor = captchaSettings.NoiseLinesColor;
            admCaptcheSettings.NoiseColor = captchaSettings.NoiseColor;
            admCaptcheSettings.CharSet = captchaSettings.CharSet;
            admCaptcheSettings.CaptchaLength = captchaSettings.CaptchaLength;
            admCaptcheSettings.MinFontSize = captchaSettings.MinFontSize;
            admCaptcheSettings.MaxFontSize = captchaSettings.MaxFontSize;
            admCaptcheSettings.NoiseLinesCount = captchaSettings.NoiseLinesCount;
            admCaptcheSettings.NoiseLevel = captchaSettings.NoiseLevel;
            admCaptcheSettings.FontDistortionLevel = captchaSettings.FontDistortionLevel;
            admCaptcheSettings.VerticalWaveAmplitude = captchaSettings.VerticalWaveAmplitude;
            admCaptcheSettings.HorizontalWaveAmplitude = captchaSettings.HorizontalWaveAmplitude;

            // The edited captcha object is handed back through the CaptchaSettings setter, so the
            // change reaches the settings object whether or not the getter returned a live
            // reference.
            admSettings.CaptchaSettings = admCaptcheSettings;

            admSettings.Enabled = settings.Enabled;
            admSettings.CaptchaEnabled = settings.CaptchaEnabled;
            admSettings.CaptchaAttemptsCount = settings.CaptchaAttemptsCount;
            admSettings.DelayResponseEnabled = settings.DelayResponseEnabled;
            admSettings.DelayResponseAttemptsCount = settings.DelayResponseAttemptsCount;
            admSettings.SecurityQuestionEnabled = settings.SecurityQuestionEnabled;
            admSettings.SecurityQuestionAttemptsCount = settings.SecurityQuestionAttemptsCount;
            admSettings.SecurityQuestionText = settings.SecurityQuestionText;
            admSettings.SecurityQuestionAnswer = settings.SecurityQuestionAnswer;
            admSettings.ShowGenericErrorMessageEnabled = settings.ShowGenericErrorMessageEnabled;
            admSettings.InvalidLoginWarningLimit = settings.InvalidLoginWarningLimit;

            // Same write-back through the setter as for the captcha settings, here for the whole
            // brute-force block on the configuration.
            admConfiguration.SignInBruteForceProtectionSettings = admSettings;
        }
    }
}
