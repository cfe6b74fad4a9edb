/*
 * Holds the look of a CAPTCHA image: its size, code length, character set, font, colors, noise
 * level, noise lines and wave amplitudes. The constructor stores every value exactly as passed,
 * with no range or consistency checks, and getters read them back. CreateDefault builds a preset
 * that takes its colors from AdmWebUICaptchaSettings constants.
 */
using System;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI;
using Daldalio.Adaxes.Management.WebUI;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI
{
	[Serializable]
	public class CaptchaSettings
	{
		private readonly int captchaWidth;

		private readonly int captchaHeight;

		private readonly int captchaLength;

		/// <summary>
		/// Colors are stored as the plain ints they arrive as; the class never interprets them.
		/// </summary>
		private readonly int backgroundColor;

		/// <summary>
		/// Stored as given, including null or empty; no check happens here.
		/// </summary>
		private readonly string charSet;

		private ADM_WEBUI_FONTDISTORTIONLEVEL_ENUM fontDistortionLevel;

		private readonly string fontFamilyName;

		private readonly ADM_WEBUI_FONTSTYLE_ENUM fontStyle;

		private readonly int fontColor;

		/// <summary>
		/// Nothing keeps minFontSize at or below maxFontSize, and both are stored as passed.
		/// </summary>
		private readonly int minFontSize;

		private readonly int maxFontSize;

		private ADM_WEBUI_NOISELEVEL_ENUM noiseLevel;

		private readonly int noiseColor;

		/// <summary>
		/// Any int is accepted, including zero or negative values.
		/// </summary>
		private readonly int noiseLinesCount;

		private readonly int noiseLinesColor;

		private readonly int verticalWaveAmplitude;

		private readonly int horizontalWaveAmplitude;

		public int CaptchaWidth
		{
			get
			{
				return captchaWidth;
			}
		}

		public int CaptchaHeight
		{
			get
			{
				return captchaHeight;
			}
		}

		
		public int CaptchaLength
		{
			get
			{
				return captchaLength;
			}
		}

		public int BackgroundColor
		{
			get
			{
				return backgroundColor;
			}
		}

		public string CharSet
		{
			get
			{
				return charSet;
			}
		}

		public ADM_WEBUI_FONTDISTORTIONLEVEL_ENUM FontDistortionLevel
		{
			get
			{
				return fontDistortionLevel;
			}
		}

		public string FontFamilyName
		{
			get
			{
				return fontFamilyName;
			}
		}

		public ADM_WEBUI_FONTSTYLE_ENUM FontStyle
		{
			get
			{
				return fontStyle;
			}
		}

		public int FontColor
		{
			get
			{
				return fontColor;
			}
		}

		public int MinFontSize
		{
			get
			{
				return minFontSize;
			}
		}

		public int MaxFontSize
		{
			get
			{
				return maxFontSize;
			}
		}

		public ADM_WEBUI_NOISELEVEL_ENUM NoiseLevel
		{
			get
			{
				return noiseLevel;
			}
		}

		public int NoiseColor
		{
			get
			{
				return noiseColor;
			}
		}

		public int NoiseLinesCount
		{
			get
			{
				return noiseLinesCount;
			}
		}

		public int NoiseLinesColor
		{
			get
			{
				return noiseLinesColor;
			}
		}

		public int VerticalWaveAmplitude
		{
			get
			{
				return verticalWaveAmplitude;
			}
		}

		public int HorizontalWaveAmplitude
		{
			get
			{
				return horizontalWaveAmplitude;
			}
		}

		/// <summary>
		/// Copies each argument straight into its field, so ranges such as size, length or font
		/// bounds are left to the code that builds the object.
		/// </summary>
		public CaptchaSettings(int captchaWidth, int captchaHeight, int captchaLength, int backgroundColor, string charSet, ADM_WEBUI_FONTDISTORTIONLEVEL_ENUM fontDistortionLevel, string fontFamilyName, ADM_WEBUI_FONTSTYLE_ENUM fontStyle, int fontColor, int minFontSize, int maxFontSize, ADM_WEBUI_NOISELEVEL_ENUM noiseLevel, int noiseColor, int noiseLinesCount, int noiseLinesColor, int verticalWaveAmplitude, int horizontalWaveAmplitude)
		{
			this.captchaWidth = captchaWidth;
			this.captchaHeight = captchaHeight;
			this.captchaLength = captchaLength;
			this.backgroundColor = backgroundColor;
			this.charSet = charSet;
			this.fontDistortionLevel = fontDistortionLevel;
			this.fontFamilyName = fontFamilyName;
			this.fontStyle = fontStyle;
			this.fontColor = fontColor;
			this.minFontSize = minFontSize;
			this.maxFontSize = maxFontSize;
			this.noiseLevel = noiseLevel;
			this.noiseColor = noiseColor;
			this.noiseLinesCount = noiseLinesCount;
			this.noiseLinesColor = noiseLinesColor;
			this.verticalWaveAmplitude = verticalWaveAmplitude;
			this.horizontalWaveAmplitude = horizontalWaveAmplitude;
		}

		/// <summary>
		/// The preset is 310 wide and 70 high, with 6 characters drawn from a 30-character set (22
		/// letters and digits 2 to 9). The set leaves out i, j, l, o, 0 and 1. The font is Times
		/// New Roman regular, sized 30 to 50, with minimum distortion and noise. There are 5 noise
		/// lines, and the wave amplitudes are 10 vertical and 5 horizontal.
		/// </summary>
		public static CaptchaSettings CreateDefault()
		{
			return new CaptchaSettings(310, 70, 6, AdmWebUICaptchaSettings.BackgroundColorDefault, "abcdefghkmnpqrstuvwxyz23456789", ADM_WEBUI_FONTDISTORTIONLEVEL_ENUM.adm_wuiFontDistortionMinimum, "Times New Roman", ADM_WEBUI_FONTSTYLE_ENUM.adm_wuiFontStyleRegular, AdmWebUICaptchaSettings.FontColorDefault, 30, 50, ADM_WEBUI_NOISELEVEL_ENUM.adm_wuiNoiseMinimum, AdmWebUICaptchaSettings.NoiseColorDefault, 5, AdmWebUICaptchaSettings.NoiseLinesColorDefault, 10, 5);
		}
	}
}
