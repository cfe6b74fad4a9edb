/*
 * Holds a serializable set of captcha image parameters: size, text length and character set, font
 * family, style and size range, distortion and noise levels, noise colors and line count, and wave
 * amplitudes. The constructor copies its seventeen arguments into fields, and the getter-only
 * properties return them, so an instance does not change after construction. CreateDefault
 * supplies one fixed set and takes its four colors from AdmWebUICaptchaSettings.
 */
using System;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI;
using Daldalio.Adaxes.Management.WebUI;

namespace Daldalio.Adaxes.Web.Common.Configuration
{
    [Serializable]
    public class CaptchaSettings
    {
        private readonly int captchaWidth;

        private readonly int captchaHeight;

        private readonly int captchaLength;

        private readonly int backgroundColor;

        private readonly string charSet;

        /// <summary>
        /// Unlike most fields here this one is not readonly, as is noiseLevel below, but the
        /// constructor is the only place either is assigned.
        /// </summary>
        private ADM_WEBUI_FONTDISTORTIONLEVEL_ENUM fontDistortionLevel;

        private readonly string fontFamilyName;

        private readonly ADM_WEBUI_FONTSTYLE_ENUM fontStyle;

        private readonly int fontColor;

        private readonly int minFontSize;

        private readonly int maxFontSize;

        private ADM_WEBUI_NOISELEVEL_ENUM noiseLevel;

        private readonly int noiseColor;

        private readonly int noiseLinesCount;

        private readonly int noiseLinesColor;

        private readonly int verticalWaveAmplitude;

        private readonly int horizontalWaveAmplitude;

        /// <summary>
        /// Copies each argument as given with no validation. A null or empty charSet or
        /// fontFamilyName, zero or negative sizes, and a minimum font size above the maximum are
        /// all accepted.
        /// </summary>
        public CaptchaSettings(
            int captchaWidth,
            int captchaHeight,
            int captchaLength,
            int backgroundColor,
            string charSet,
            ADM_WEBUI_FONTDISTORTIONLEVEL_ENUM fontDistortionLevel,
            string fontFamilyName,
            ADM_WEBUI_FONTSTYLE_ENUM fontStyle,
            int fontColor,
            int minFontSize,
            int maxFontSize,
            ADM_WEBUI_NOISELEVEL_ENUM noiseLevel,
            int noiseColor,
            int noiseLinesCount,
            int noiseLinesColor,
            int verticalWaveAmplitude,
            int horizontalWaveAmplitude)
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
        /// The properties only expose the stored values and have no setters, so changing a setting
        /// requires a new instance.
        /// </summary>
        public int CaptchaWidth
        {
            get { return captchaWidth; }
        }

        public int CaptchaHeight
        {
            get { return captchaHeight; }
        }

        public int CaptchaLength
        {
            get { return captchaLength; }
        }

        public int BackgroundColor
        {
            get { return backgroundColor; }
        }

        public string CharSet
        {
            get { return charSet; }
        }

        public ADM_WEBUI_FONTDISTORTIONLEVEL_ENUM FontDistortionLevel
        {
            get { return fontDistortionLevel; }
        }

        public string FontFamilyName
        {
            get { return fontFamilyName; }
        }

        public ADM_WEBUI_FONTSTYLE_ENUM FontStyle
        {
            get { return fontStyle; }
        }

        public int FontColor
        {
            get { return fontColor; }
        }

        public int MinFontSize
        {
            get { return minFontSize; }
        }

        public int MaxFontSize
        {
            get { return maxFontSize; }
        }

        public ADM_WEBUI_NOISELEVEL_ENUM NoiseLevel
        {
            get { return noiseLevel; }
        }

        public int NoiseColor
        {
            get { return noiseColor; }
        }

        public int NoiseLinesCount
        {
            get { return noiseLinesCount; }
        }

        public int NoiseLinesColor
        {
            get { return noiseLinesColor; }
        }

        public int VerticalWaveAmplitude
        {
            get { return verticalWaveAmplitude; }
        }

        public int HorizontalWaveAmplitude
        {
            get { return horizontalWaveAmplitude; }
        }

        /// <summary>
        /// Fixed defaults: a 310 by 70 image with 6 characters from a 30-character set, Times New
        /// Roman from size 30 to 50 in regular style, low distortion, no noise, 5 noise lines, and
        /// wave amplitudes of 10 vertically and 5 horizontally. The colors are
        /// AdmWebUICaptchaSettings constants, so they follow that class rather than this method.
        /// Each call returns a new instance.
        /// </summary>
        public static CaptchaSettings CreateDefault()
        {
            return new CaptchaSettings(
                captchaWidth: 310,
                captchaHeight: 70,
                captchaLength: 6,
                backgroundColor: AdmWebUICaptchaSettings.BackgroundColorDefault,
                charSet: "abcdefghkmnpqrstuvwxyz23456789",
                fontDistortionLevel: ADM_WEBUI_FONTDISTORTIONLEVEL_ENUM.ADM_WEBUI_FONTDISTORTIONLEVEL_LOW,
                fontFamilyName: "Times New Roman",
                fontStyle: ADM_WEBUI_FONTSTYLE_ENUM.ADM_WEBUI_FONTSTYLE_REGULAR,
                fontColor: AdmWebUICaptchaSettings.FontColorDefault,
                minFontSize: 30,
                maxFontSize: 50,
                noiseLevel: ADM_WEBUI_NOISELEVEL_ENUM.ADM_WEBUI_NOISELEVEL_NONE,
                noiseColor: AdmWebUICaptchaSettings.NoiseColorDefault,
                noiseLinesCount: 5,
                noiseLinesColor: AdmWebUICaptchaSettings.NoiseLinesColorDefault,
                verticalWaveAmplitude: 10,
                horizontalWaveAmplitude: 5);
        }
    }
}
