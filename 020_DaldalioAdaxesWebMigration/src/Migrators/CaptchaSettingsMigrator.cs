/*
 * Copies legacy captcha settings from a CaptchaConfigurationElement onto an
 * IAdmWebUICaptchaSettings target, or fills that target with fixed values. MigrateCore assigns
 * each property inside its own SectionMark named after that target property. Enum values pass
 * through EnumsConverter and colors through ToArgb. SetDefaultsCore writes the same seventeen
 * properties with constants. Both methods work only on the target supplied at construction.
 */
using System;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI;
using Daldalio.Adaxes.Management.WebUI;
using Daldalio.Adaxes.Web.Migration.LegacyConfiguration;

namespace Daldalio.Adaxes.Web.Migration.Migrators
{
	internal class CaptchaSettingsMigrator : MigratorBase
	{
		/// <summary>
		/// Settings object that both MigrateCore and SetDefaultsCore write into; the constructor
		/// rejects null, so it is never null afterwards.
		/// </summary>
		private IAdmWebUICaptchaSettings target;

		public CaptchaSettingsMigrator(IAdmWebUICaptchaSettings target)
		{
			if (target == null)
			{
				throw new ArgumentNullException(nameof(target));
			}

			this.target = target;
		}

		// ReSharper disable once SuggestBaseTypeForParameter
		protected override void MigrateCore(object source)
		{
			// The cast throws InvalidCastException for any other source type, so the caller must
			// pass a CaptchaConfigurationElement.
			var srcElement = (CaptchaConfigurationElement)source;

			// Each SectionMark scope is named after the single target property assigned inside it,
			// so the mark open during a write identifies that property.
			using (new SectionMark(nameof(IAdmWebUICaptchaSettings.CaptchaWidth)))
			{
				target.CaptchaWidth = srcElement.CaptchaWidth;
			}

			using (new SectionMark(nameof(IAdmWebUICaptchaSettings.CaptchaHeight)))
			{
				target.CaptchaHeight = srcElement.CaptchaHeight;
			}

			using (new SectionMark(nameof(IAdmWebUICaptchaSettings.FontStyle)))
			{
				// The legacy font style is a different type from the target's enum, so it is
				// mapped through EnumsConverter rather than assigned directly.
				target.FontStyle = EnumsConverter.ConvertFontStyle(srcElement.FontStyle);
			}

			using (new SectionMark(nameof(IAdmWebUICaptchaSettings.FontFamilyName)))
			{
				target.FontFamilyName = srcElement.FontFamilyName;
			}

			using (new SectionMark(nameof(IAdmWebUICaptchaSettings.BackgroundColor)))
			{
				// The four colors are stored as packed ARGB integers from ToArgb, so the legacy
				// color's alpha channel is carried over along with red, green and blue.
				target.BackgroundColor = srcElement.BackgroundColor.ToArgb();
			}

			using (new SectionMark(nameof(IAdmWebUICaptchaSettings.FontColor)))
			{
				target.FontColor = srcElement.FontColor.ToArgb();
			}

			using (new SectionMark(nameof(IAdmWebUICaptchaSettings.NoiseLinesColor)))
			{
				target.NoiseLinesColor = srcElement.NoiseLinesColor.ToArgb();
			}

			using (new SectionMark(nameof(IAdmWebUICaptchaSettings.NoiseColor)))
			{
				target.NoiseColor = srcElement.NoiseColor.ToArgb();
			}

			using (new SectionMark(nameof(IAdmWebUICaptchaSettings.CharSet)))
			{
				target.CharSet = srcElement.CharSet;
			}

			using (new SectionMark(nameof(IAdmWebUICaptchaSettings.CaptchaLength)))
			{
				target.CaptchaLength = srcElement.CaptchaLength;
			}

			using (new SectionMark(nameof(IAdmWebUICaptchaSettings.MinFontSize)))
			{
				target.MinFontSize = srcElement.MinFontSize;
			}

			using (new SectionMark(nameof(IAdmWebUICaptchaSettings.MaxFontSize)))
			{
				target.MaxFontSize = srcElement.MaxFontSize;
			}

			using (new SectionMark(nameof(IAdmWebUICaptchaSettings.NoiseLinesCount)))
			{
				target.NoiseLinesCount = srcElement.NoiseLinesCount;
			}

			using (new SectionMark(nameof(IAdmWebUICaptchaSettings.NoiseLevel)))
			{
				target.NoiseLevel = EnumsConverter.ConvertNoiseLevel(srcElement.NoiseLevel);
			}

			using (new SectionMark(nameof(IAdmWebUICaptchaSettings.FontDistortionLevel)))
			{
				target.FontDistortionLevel = EnumsConverter.ConvertFontDistortionLevel(srcElement.FontDistortionLevel);
			}

			using (new SectionMark(nameof(IAdmWebUICaptchaSettings.VerticalWaveAmplitude)))
			{
				target.VerticalWaveAmplitude = srcElement.VerticalWaveAmplitude;
			}

			using (new SectionMark(nameof(IAdmWebUICaptchaSettings.HorizontalWaveAmplitude)))
			{
				target.HorizontalWaveAmplitude = srcElement.HorizontalWaveAmplitude;
			}
		}

		protected override void SetDefaultsCore()
		{
			//// CAUTION These are defaults in OLD ADAXES.
			target.CaptchaWidth = 310;
			target.CaptchaHeight = 70;
			target.FontStyle = ADM_WEBUI_FONTSTYLE_ENUM.ADM_WEBUI_FONTSTYLE_REGULAR;
			target.FontFamilyName = "Times New Roman";
			// The four colors come from constants on AdmWebUICaptchaSettings, while every other
			// default is a literal written here.
			target.BackgroundColor = AdmWebUICaptchaSettings.BackgroundColorDefault;
			target.FontColor = AdmWebUICaptchaSettings.FontColorDefault;
			target.NoiseLinesColor = AdmWebUICaptchaSettings.NoiseLinesColorDefault;
			target.NoiseColor = AdmWebUICaptchaSettings.NoiseColorDefault;
			target.CharSet = "abcdefghkmnpqrstuvwxyz23456789";
			target.CaptchaLength = 6;
			target.MinFontSize = 30;
			target.MaxFontSize = 50;
			target.NoiseLinesCount = 5;
			target.NoiseLevel = ADM_WEBUI_NOISELEVEL_ENUM.ADM_WEBUI_NOISELEVEL_NONE;
			target.FontDistortionLevel = ADM_WEBUI_FONTDISTORTIONLEVEL_ENUM.ADM_WEBUI_FONTDISTORTIONLEVEL_NONE;
			target.VerticalWaveAmplitude = 10;
			target.HorizontalWaveAmplitude = 5;
		}
	}
}
