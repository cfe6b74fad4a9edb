using System.ComponentModel;
using Daldalio.Adaxes.Management.WebInterface.Common;
using ModelsDom = Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.SignIn;

namespace Daldalio.Adaxes.Management.WebInterface.SignIn
{
	using System.Xml.Serialization;

	/// <summary>
	/// BruteForceProtection settings
	/// </summary>
	[XmlRoot("bruteForceProtectionSettings", Namespace = ns)]
	public class BruteForceProtectionSettings : ConfigurationSettingsContainer
	{
		/// <summary>
		/// Used both as the field's starting value and as the XmlSerializer default. A value equal
		/// to 10000 is not written, and reading it back restores 10000.
		/// </summary>
		internal const int InvalidLoginWarningLimitDefault = 10000;
		private const string ns = "http://daldalio.com/adaxes";

		private bool enabled;
		private bool captchaEnabled;
		private bool delayResponseEnabled;
		private int delayResponseAttemptsCount;
		private bool securityQuestionEnabled;
		private int securityQuestionAttemptsCount;
		private string securityQuestionText;
		private string securityQuestionAnswer;
		private bool showGenericErrorMessageEnabled;
		private int invalidLoginWarningLimit = InvalidLoginWarningLimitDefault;

		/// <summary>
		/// Specifies whether Brute Force Protection is enabled.
		/// </summary>
		[XmlAttribute("enabled")]
		public bool Enabled { get => enabled; set => enabled = value; }

		/// <summary>
		/// Specifies whether CAPTCHA is enabled.
		/// </summary>
		[XmlAttribute("captchaEnabled")]
		public bool CaptchaEnabled { get => captchaEnabled; set => captchaEnabled = value; }

		/// <summary>
		/// Specifies whether response delay is enabled.
		/// </summary>
		[XmlAttribute("delayResponseEnabled")]
		public bool DelayResponseEnabled { get => delayResponseEnabled; set => delayResponseEnabled = value; }

		/// <summary>
		/// Specifies the number of failed attempts for the response delay.
		/// </summary>
		[XmlAttribute("delayResponseAttemptsCount")]
		public int DelayResponseAttemptsCount { get => delayResponseAttemptsCount; set => delayResponseAttemptsCount = value; }

		/// <summary>
		/// Specifies whether security question is enabled.
		/// </summary>
		[XmlAttribute("securityQuestionEnabled")]
		public bool SecurityQuestionEnabled { get => securityQuestionEnabled; set => securityQuestionEnabled = value; }

		/// <summary>
		/// Specifies the number of failed attempts for the security question.
		/// </summary>
		[XmlAttribute("securityQuestionAttemptsCount")]
		public int SecurityQuestionAttemptsCount { get => securityQuestionAttemptsCount; set => securityQuestionAttemptsCount = value; }

		/// <summary>
		/// Gets or sets the verification security question.
		/// </summary>
		[XmlAttribute("securityQuestionText")]
		public string SecurityQuestionText { get => securityQuestionText; set => securityQuestionText = value; }

		/// <summary>
		/// Gets or sets the verification security answer.
		/// </summary>
		[XmlAttribute("securityQuestionAnswer")]
		public string SecurityQuestionAnswer { get => securityQuestionAnswer; set => securityQuestionAnswer = value; }

		[XmlAttribute("showGenericErrorMessageEnabled")]
		public bool ShowGenericErrorMessageEnabled { get => showGenericErrorMessageEnabled; set => showGenericErrorMessageEnabled = value; }

		/// <summary>
		/// Gets or sets the limit of invalid sign-in attempts for a warning.
		/// </summary>
		[XmlAttribute("invalidLoginWarningLimit")]
		[DefaultValue(InvalidLoginWarningLimitDefault)]
		public int InvalidLoginWarningLimit { get => invalidLoginWarningLimit; set => invalidLoginWarningLimit = value; }

		public ModelsDom.BruteForceProtectionSettingsDto ToDto()
		{
			return new ModelsDom.BruteForceProtectionSettingsDto
			{
				Enabled = Enabled,
				CaptchaEnabled = CaptchaEnabled,
				DelayResponseEnabled = DelayResponseEnabled,
				DelayResponseAttemptsCount = DelayResponseAttemptsCount,
				SecurityQuestionEnabled = SecurityQuestionEnabled,
				SecurityQuestionAttemptsCount = SecurityQuestionAttemptsCount,
				SecurityQuestionText = SecurityQuestionText,
				SecurityQuestionAnswer = SecurityQuestionAnswer,
				ShowGenericErrorMessageEnabled = ShowGenericErrorMessageEnabled,
				InvalidLoginWarningLimit = InvalidLoginWarningLimit
			};
		}

		/// <summary>
		/// Enabled and the warning limit are always overwritten. Every other setting changes only
		/// when the DTO supplies it, so a partial DTO keeps the stored values.
		/// </summary>
		public void FromDto(ModelsDom.BruteForceProtectionSettingsDto dto)
		{
			Enabled = dto.Enabled;
			InvalidLoginWarningLimit = dto.InvalidLoginWarningLimit;
			if (dto.CaptchaEnabled.HasValue) CaptchaEnabled = dto.CaptchaEnabled.Value;
			if (dto.DelayResponseEnabled.HasValue) DelayResponseEnabled = dto.DelayResponseEnabled.Value;
			if (dto.DelayResponseAttemptsCount.HasValue) DelayResponseAttemptsCount = dto.DelayResponseAttemptsCount.Value;
			if (dto.SecurityQuestionEnabled.HasValue) SecurityQuestionEnabled = dto.SecurityQuestionEnabled.Value;
			if (dto.SecurityQuestionAttemptsCount.HasValue) SecurityQuestionAttemptsCount = dto.SecurityQuestionAttemptsCount.Value;
			// For the texts, null means "not supplied". An empty string is still applied.
			if (dto.SecurityQuestionText != null) SecurityQuestionText = dto.SecurityQuestionText;
			if (dto.SecurityQuestionAnswer != null) SecurityQuestionAnswer = dto.SecurityQuestionAnswer;
			if (dto.ShowGenericErrorMessageEnabled.HasValue) ShowGenericErrorMessageEnabled = dto.ShowGenericErrorMessageEnabled.Value;
		}
	}
}
