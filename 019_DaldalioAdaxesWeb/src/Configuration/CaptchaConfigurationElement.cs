using System.Configuration;
using System.Drawing;
using System.Drawing.Text;
using Daldalio.Adaxes.Web.Common;

namespace Daldalio.Adaxes.Web.Configuration
{
    /// <summary>
    /// Represents a configuration element that describes CAPTCHA image from Adaxes Web Interface.
    /// </summary>
    public class CaptchaConfigurationElement : ConfigurationElement
    {
        /// <summary>
        /// Gets or sets CAPTCHA image width.
        /// </summary>
        [ConfigurationProperty("captchaWidth", IsRequired = false, DefaultValue = 306)]
        public int CaptchaWidth
        {
            get { return (int)this["captchaWidth"]; }
            set { this["captchaWidth"] = value; }
        }

        /// <summary>
        /// Gets or sets CAPTCHA image height.
        /// </summary>
        [ConfigurationProperty("captchaHeight", IsRequired = false, DefaultValue = 70)]
        public int CaptchaHeight
        {
            get { return (int)this["captchaHeight"]; }
            set { this["captchaHeight"] = value; }
        }

        /// <summary>
        /// Gets or sets the font style that is applied to text on the CAPTCHA image.
        /// </summary>
        [ConfigurationProperty("fontStyle", IsRequired = false, DefaultValue = FontStyle.Regular)]
        public FontStyle FontStyle
        {
            get { return (FontStyle)this["fontStyle"]; }
            set { this["fontStyle"] = value; }
        }

        /// <summary>
        /// Gets or sets the font name that is applied to text on the CAPTCHA image.
        /// </summary>
        [ConfigurationProperty("fontFamilyName", IsRequired = false, DefaultValue = "Times New Roman")]
        public string FontFamilyName
        {
            get { return (string)this["fontFamilyName"]; }
            set { this["fontFamilyName"] = value; }
        }

        /// <summary>
        /// Gets or sets the CAPTCHA image background color.
        /// </summary>
        [ConfigurationProperty("backgroundColor", IsRequired = false)]
        public Color BackgroundColor
        {
            // No default is declared, so an absent attribute leaves the color at the Color type's
            // default value.
            get { return (Color)this["backgroundColor"]; }
            set { this["backgroundColor"] = value; }
        }

        /// <summary>
        /// Gets or sets the CAPTCHA image font color.
        /// </summary>
        [ConfigurationProperty("fontColor", IsRequired = false, DefaultValue = "#696969")]
        public Color FontColor
        {
            // The default is a hex string; the configuration system converts it to a Color through
            // the type converter.
            get { return (Color)this["fontColor"]; }
            set { this["fontColor"] = value; }
        }

        /// <summary>
        /// Gets or sets the CAPTCHA image noise lines color.
        /// </summary>
        [ConfigurationProperty("noiseLinesColor", IsRequired = false, DefaultValue = "#696969")]
        public Color NoiseLinesColor
        {
            get { return (Color)this["noiseLinesColor"]; }
            set { this["noiseLinesColor"] = value; }
        }

        /// <summary>
        /// Gets or sets the CAPTCHA image noise color.
        /// </summary>
        [ConfigurationProperty("noiseColor", IsRequired = false, DefaultValue = "#ECEEF2")]
        public Color NoiseColor
        {
            get { return (Color)this["noiseColor"]; }
            set { this["noiseColor"] = value; }
        }

        /// <summary>
        /// Gets or sets the CAPTCHA symbols set.
        /// </summary>
        [ConfigurationProperty("charSet", IsRequired = false, DefaultValue = "abcdefghkmnpqrstuvwxyz23456789")]
        public string CharSet
        {
            // The character set read here is the pool for the image text; an empty set gives
            // nothing to draw characters from.
            get { return (string)this["charSet"]; }
            set { this["charSet"] = value; }
        }

        /// <summary>
        /// Gets or sets CAPTCHA length.
        /// </summary>
        [ConfigurationProperty("captchaLength", IsRequired = false, DefaultValue = 6)]
        public int CaptchaLength
        {
            // Together with the character set, the default of 6 characters from 30 symbols gives
            // 30^6, about 729 million possible codes.
            get { return (int)this["captchaLength"]; }
            set { this["captchaLength"] = value; }
        }

        /// <summary>
        /// Gets or sets minimal font size of a character in CAPTCHA image.
        /// </summary>
        [ConfigurationProperty("minFontSize", IsRequired = false, DefaultValue = 30)]
        public int MinFontSize
        {
            // The minimum (default 30) is expected not to exceed the maximum (default 50); nothing
            // here enforces that order.
            get { return (int)this["minFontSize"]; }
            set { this["minFontSize"] = value; }
        }

        /// <summary>
        /// Gets or sets maximal font size of a character in CAPTCHA image.
        /// </summary>
        [ConfigurationProperty("maxFontSize", IsRequired = false, DefaultValue = 50)]
        public int MaxFontSize
        {
            get { return (int)this["maxFontSize"]; }
            set { this["maxFontSize"] = value; }
        }

        /// <summary>
        /// Gets or sets maximal number of noise lines.
        /// </summary>
        [ConfigurationProperty("noiseLinesCount", IsRequired = false, DefaultValue = 5)]
        public int NoiseLinesCount
        {
            get { return (int)this["noiseLinesCount"]; }
            set { this["noiseLinesCount"] = value; }
        }

        /// <summary>
        /// Gets or sets the CAPTCHA image noise level.
        /// </summary>
        [ConfigurationProperty("noiseLevel", IsRequired = false, DefaultValue = NoiseLevel.None)]
        public NoiseLevel NoiseLevel
        {
            get { return (NoiseLevel)this["noiseLevel"]; }
            set { this["noiseLevel"] = value; }
        }

        /// <summary>
        /// Gets or sets the CAPTCHA image font distortion level.
        /// </summary>
        [ConfigurationProperty("fontDistortionLevel", IsRequired = false, DefaultValue = FontDistortionLevel.None)]
        public FontDistortionLevel FontDistortionLevel
        {
            get { return (FontDistortionLevel)this["fontDistortionLevel"]; }
            set { this["fontDistortionLevel"] = value; }
        }

        /// <summary>
        /// Gets or sets the vertical wave amplitude of the CAPTCHA characters.
        /// </summary>
        [ConfigurationProperty("verticalWaveAmplitude", IsRequired = false, DefaultValue = 10)]
        public int VerticalWaveAmplitude
        {
            // The amplitudes are in the same units the image code uses for width and height, 306
            // by 70 by default.
            get { return (int)this["verticalWaveAmplitude"]; }
            set { this["verticalWaveAmplitude"] = value; }
        }

        /// <summary>
        /// Gets or sets the horizontal wave amplitude of the CAPTCHA characters.
        /// </summary>
        [ConfigurationProperty("horizontalWaveAmplitude", IsRequired = false, DefaultValue = 5)]
        public int HorizontalWaveAmplitude
        {
            get { return (int)this["horizontalWaveAmplitude"]; }
            set { this["horizontalWaveAmplitude"] = value; }
        }
    }
}
