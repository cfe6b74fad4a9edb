namespace Daldalio.Adaxes.Web.Migration.LegacyConfiguration
{
    using System.Configuration;
    using System.Drawing;

    /// <summary>
    /// Holds configuration for Captcha.
    /// </summary>
    public class CaptchaConfigurationElement :
        ConfigurationElement
    {
        /// <summary>
        /// Gets or sets the width of the generated captcha.
        /// </summary>
        [ConfigurationProperty("captchaWidth", IsRequired = false, DefaultValue = 306)]
        public int CaptchaWidth
        {
            // Every attribute in this element is optional. An empty element yields a 306 by 70
            // captcha with a 6-character code.
            get { return (int)this["captchaWidth"]; }
            set { this["captchaWidth"] = value; }
        }

        /// <summary>
        /// Gets or sets the height of the generated captcha.
        /// </summary>
        [ConfigurationProperty("captchaHeight", IsRequired = false, DefaultValue = 70)]
        public int CaptchaHeight
        {
            get { return (int)this["captchaHeight"]; }
            set { this["captchaHeight"] = value; }
        }

        /// <summary>
        /// Gets or sets <see cref="FontStyle"/> which defines the style of the font of the generated captcha.
        /// </summary>
        [ConfigurationProperty("fontStyle", IsRequired = false, DefaultValue = FontStyle.Regular)]
        public FontStyle FontStyle
        {
            // FontStyle is a flags enum, so combined values are possible. The default is Regular.
            get { return (FontStyle)this["fontStyle"]; }
            set { this["fontStyle"] = value; }
        }

        /// <summary>
        /// Gets or sets a string value which defines the family name of the font of the generated captcha.
        /// </summary>
        [ConfigurationProperty("fontFamilyName", IsRequired = false, DefaultValue = "Times New Roman")]
        public string FontFamilyName
        {
            get { return (string)this["fontFamilyName"]; }
            set { this["fontFamilyName"] = value; }
        }

        /// <summary>
        /// Gets or sets a <see cref="Color"/> value which defines the background color of the generated captcha.
        /// </summary>
        [ConfigurationProperty("backgroundColor", IsRequired = false, DefaultValue = "#FFFFFF")]
        public Color BackgroundColor
        {
            // The default is given as a string. The configuration system converts it with the
            // Color type converter, so "#FFFFFF" reads as a white Color.
            get { return (Color)this["backgroundColor"]; }
            set { this["backgroundColor"] = value; }
        }

        /// <summary>
        /// Gets or sets a <see cref="Color"/> value which defines the font color of the generated captcha.
        /// </summary>
        [ConfigurationProperty("fontColor", IsRequired = false, DefaultValue = "#696969")]
        public Color FontColor
        {
            // Font color and noise lines color share the default "#696969". They stay independent
            // settings.
            get { return (Color)this["fontColor"]; }
            set { this["fontColor"] = value; }
        }

        /// <summary>
        /// Gets or sets a <see cref="Color"/> value which defines the color of the noise lines of the generated captcha.
        /// </summary>
        [ConfigurationProperty("noiseLinesColor", IsRequired = false, DefaultValue = "#696969")]
        public Color NoiseLinesColor
        {
            get { return (Color)this["noiseLinesColor"]; }
            set { this["noiseLinesColor"] = value; }
        }

        /// <summary>
        /// Gets or sets a <see cref="Color"/> value which defines the color of the noise of the generated captcha.
        /// </summary>
        [ConfigurationProperty("noiseColor", IsRequired = false, DefaultValue = "#ECEEF2")]
        public Color NoiseColor
        {
            get { return (Color)this["noiseColor"]; }
            set { this["noiseColor"] = value; }
        }

        /// <summary>
        /// Gets or sets a string value which defines the charset of the captcha.
        /// </summary>
        [ConfigurationProperty("charSet", IsRequired = false, DefaultValue = "abcdefghkmnpqrstuvwxyz23456789")]
        public string CharSet
        {
            // The default set has 30 lowercase characters: 22 letters and 8 digits. It leaves out
            // i, j, l, o, 0 and 1.
            get { return (string)this["charSet"]; }
            set { this["charSet"] = value; }
        }

        /// <summary>
        /// Gets or sets an integer value which defines the length of captcha code text.
        /// </summary>
        [ConfigurationProperty("captchaLength", IsRequired = false, DefaultValue = 6)]
        public int CaptchaLength
        {
            // Defaults to 6 characters per code.
            get { return (int)this["captchaLength"]; }
            set { this["captchaLength"] = value; }
        }

        /// <summary>
        /// Gets or sets the min size of letters of the generated captcha.
        /// </summary>
        [ConfigurationProperty("minFontSize", IsRequired = false, DefaultValue = 30)]
        public int MinFontSize
        {
            // MinFontSize and MaxFontSize are stored independently with no range check here. The
            // default range of 30 to 50 holds only when both are unset.
            get { return (int)this["minFontSize"]; }
            set { this["minFontSize"] = value; }
        }

        /// <summary>
        /// Gets or sets the max size of letters of the generated captcha.
        /// </summary>
        [ConfigurationProperty("maxFontSize", IsRequired = false, DefaultValue = 50)]
        public int MaxFontSize
        {
            get { return (int)this["maxFontSize"]; }
            set { this["maxFontSize"] = value; }
        }

        /// <summary>
        /// Gets or sets the noise lines count.
        /// </summary>
        [ConfigurationProperty("noiseLinesCount", IsRequired = false, DefaultValue = 5)]
        public int NoiseLinesCount
        {
            get { return (int)this["noiseLinesCount"]; }
            set { this["noiseLinesCount"] = value; }
        }

        /// <summary>
        /// Gets or sets a <see cref="NoiseLevel"/> which defines the noise level of the captcha.
        /// </summary>
        [ConfigurationProperty("noiseLevel", IsRequired = false, DefaultValue = NoiseLevel.None)]
        public NoiseLevel NoiseLevel
        {
            // Defaults to None.
            get { return (NoiseLevel)this["noiseLevel"]; }
            set { this["noiseLevel"] = value; }
        }

        /// <summary>
        /// Gets or sets <see cref="FontDistortionLevel"/> which defines the level of font distortion of the generated captcha.
        /// </summary>
        [ConfigurationProperty("fontDistortionLevel", IsRequired = false, DefaultValue = LegacyConfiguration.FontDistortionLevel.None)]
        public FontDistortionLevel FontDistortionLevel
        {
            // Defaults to None, like NoiseLevel.
            get { return (FontDistortionLevel)this["fontDistortionLevel"]; }
            set { this["fontDistortionLevel"] = value; }
        }

        /// <summary>
        /// Gets or sets an amplitude of the vertical wave of the captcha text.
        /// </summary>
        [ConfigurationProperty("verticalWaveAmplitude", IsRequired = false, DefaultValue = 10)]
        public int VerticalWaveAmplitude
        {
            // Defaults to 10. The horizontal amplitude below defaults to 5.
            get { return (int)this["verticalWaveAmplitude"]; }
            set { this["verticalWaveAmplitude"] = value; }
        }

        /// <summary>
        /// Gets or sets an amplitude of the horizontal wave of the captcha text.
        /// </summary>
        [ConfigurationProperty("horizontalWaveAmplitude", IsRequired = false, DefaultValue = 5)]
        public int HorizontalWaveAmplitude
        {
            get { return (int)this["horizontalWaveAmplitude"]; }
            set { this["horizontalWaveAmplitude"] = value; }
        }
    }
}
