using System;
using System.Xml.Serialization;

using Daldalio.Adaxes.Interop.Adsi.Management.WebUI;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Management.WebUI
{
	/// <summary>
	/// Represents settings for captcha.
	/// </summary>
	[XmlRoot("captchaSettings", Namespace = "http://daldalio.com/adaxes")]
	[Serializable]
	public class AdmWebUICaptchaSettings : IAdmWebUICaptchaSettings
	{
		#region Constants

		/// <summary>
		/// Default value for the <see cref="P:CaptchaWidth"/> property.
		/// </summary>
		public const int CaptchaWidthDefault = 310;
		/// <summary>
		/// Default value for the <see cref="P:CaptchaHeight"/> property. 
		/// </summary>
		public const int CaptchaHeightDefault = 70;
		/// <summary>
		/// Default value for the <see cref="P:FontStyle"/> property.
		/// </summary>
		public const ADM_WEBUI_FONTSTYLE_ENUM FontStyleDefault = ADM_WEBUI_FONTSTYLE_ENUM.ADM_WEBUI_FONTSTYLE_REGULAR;
		/// <summary>
		/// Default value for the <see cref="P:FontFamilyName"/> property.
		/// </summary>
		public const string FontFamilyNameDefault = "Times New Roman";
		/// <summary>
		/// Default value for the <see cref="P:BackgroundColor"/> property.
		/// </summary>
		public static readonly int BackgroundColorDefault = Transform.CreateRgbColorValue(255, 255, 255);
		/// <summary>
		/// Default value for the <see cref="P:FontColor"/> property.
		/// </summary>
		public static readonly int FontColorDefault = Transform.CreateRgbColorValue(105, 105, 105);
		/// <summary>
		/// Default value for the <see cref="P:NoiseLinesColor"/> property.
		/// </summary>
		public static readonly int NoiseLinesColorDefault = Transform.CreateRgbColorValue(105, 105, 105);
		/// <summary>
		/// Default value for the <see cref="P:NoiseColor"/> property.
		/// </summary>
		public static readonly int NoiseColorDefault = Transform.CreateRgbColorValue(236, 238, 242);
		/// <summary>
		/// Default value for the <see cref="P:CharSet"/> property.
		/// </summary>
		public const string CharSetDefault = "abcdefghkmnpqrstuvwxyz23456789";
		/// <summary>
		/// Default value for the <see cref="P:CaptchaLength"/> property.
		/// </summary>
		public const int CaptchaLengthDefault = 6;
		/// <summary>
		/// Default value for the <see cref="P:MinFontSize"/> property.
		/// </summary>
		public const int MinFontSizeDefault = 30;
		/// <summary>
		/// Default value for the <see cref="P:MaxFontSize"/> property.
		/// </summary>
		public const int MaxFontSizeDefault = 50;
		/// <summary>
		/// Default value for the <see cref="P:NoiseLinesCount"/> property.
		/// </summary>
		public const int NoiseLinesCountDefault = 5;
		/// <summary>
		/// Default value for the <see cref="P:NoiseLevel"/> property.
		/// </summary>
		public const ADM_WEBUI_NOISELEVEL_ENUM NoiseLevelDefault = ADM_WEBUI_NOISELEVEL_ENUM.ADM_WEBUI_NOISELEVEL_NONE;
		/// <summary>
		/// Default value for the <see cref="P:FontDistortionLevel"/> property.
		/// </summary>
		public const ADM_WEBUI_FONTDISTORTIONLEVEL_ENUM FontDistortionLevelDefault =
			ADM_WEBUI_FONTDISTORTIONLEVEL_ENUM.ADM_WEBUI_FONTDISTORTIONLEVEL_NONE;
		/// <summary>
		/// Default value for the <see cref="P:VerticalWaveAmplitude"/> property.
		/// </summary>
		public const int VerticalWaveAmplitudeDefault = 10;
		/// <summary>
		/// Default value for the <see cref="P:HorizontalWaveAmplitude"/> property.
		/// </summary>
		public const int HorizontalWaveAmplitudeDefault = 5;
		#endregion

		#region Public properties

		/// <summary>
		/// Gets or sets the captcha width in pixels.
		/// </summary>
		/// <value>The captcha width in pixels.</value>
		/// <returns>The captcha width in pixels.</returns>
		[XmlAttribute("captchaWidth")]
		public int CaptchaWidth
		{
			get { return this.captchaWidth; }
			set { this.captchaWidth = value; }
		}
		/// <summary>
		/// Gets or sets the captcha height in pixels.
		/// </summary>
		/// <value>The captcha height in pixels.</value>
		/// <returns>The captcha height in pixels.</returns>
		[XmlAttribute("captchaHeight")]
		public int CaptchaHeight
		{
			get { return this.captchaHeight; }
			set { this.captchaHeight = value; }
		}
		/// <summary>
		/// Gets or sets a font style for the captcha.
		/// </summary>
		/// <value>A font style for the captcha.</value>
		/// <returns>A font style for the captcha.</returns>
		[XmlIgnore]
		public ADM_WEBUI_FONTSTYLE_ENUM FontStyle
		{
			// Not serialized directly; FontStyleInternal writes it as an integer attribute.
			get { return this.fontStyle; }
			set { this.fontStyle = value; }
		}
		/// <summary>
		/// Gets or sets the name of the font family that is used to render the captcha.
		/// </summary>
		/// <value>The font family name that specifies font type for the captcha.</value>
		/// 
		/// <returns>The font family name that specifies font type for the captcha.</returns>
		[XmlAttribute("fontFamilyName")]
		public string FontFamilyName
		{
			get { return this.fontFamilyName; }
			set { this.fontFamilyName = value; }
		}
		/// <summary>
		/// Gets or sets the background color value for the captcha.
		/// </summary>
		/// <value>The background color for the captcha.</value>
		/// <returns>The background color for the captcha.</returns>
		[XmlAttribute("backgroundColor")]
		public int BackgroundColor
		{
			get { return this.backgroundColor; }
			set { this.backgroundColor = value; }
		}
		/// <summary>
		/// Gets or sets the font color for the captcha.
		/// </summary>
		/// <value>The font color for the captcha.</value>
		/// <returns>The font color for the captcha.</returns>
		[XmlAttribute("fontColor")]
		public int FontColor
		{
			get { return this.fontColor; }
			set { this.fontColor = value; }
		}
		/// <summary>
		/// Gets or sets the noise line color for the captcha.
		/// </summary>
		/// <value>The noise line color for the captcha.</value>
		/// <returns>The noise line color for the captcha.</returns>
		[XmlAttribute("noiseLinesColor")]
		public int NoiseLinesColor
		{
			get { return this.noiseLinesColor; }
			set { this.noiseLinesColor = value; }
		}
		/// <summary>
		/// Gets or sets the noise color for the captcha.
		/// </summary>
		/// <value>The noise color for the captcha.</value>
		/// <returns>The noise color for the captcha.</returns>
		[XmlAttribute("noiseColor")]
		public int NoiseColor
		{
			get { return this.noiseColor; }
			set { this.noiseColor = value; }
		}
		/// <summary>
		/// Gets or sets characters that are used in captcha generation.
		/// </summary>
		/// <value>A string that contains characters to use in captcha
		/// generation.</value>
		/// <returns>A string that contains characters to use in captcha
		/// generation.</returns>
		[XmlAttribute("charSet")]
		public string CharSet
		{
			// The default set leaves out characters that look alike, such as "0" and "o" or "1",
			// "l" and "i", to keep the captcha readable.
			get { return this.charSet; }
			set { this.charSet = value; }
		}
		/// <summary>
		/// Gets or sets the captcha length in letters.
		/// </summary>
		/// <value>The captcha length in letters.</value>
		/// <returns>The captcha length in letters.</returns>
		[XmlAttribute("captchaLength")]
		public int CaptchaLength
		{
			get { return this.captchaLength; }
			set { this.captchaLength = value; }
		}
		/// <summary>
		/// Gets or sets the minimum font size for the captcha in points.
		/// </summary>
		/// <value>The minimum font size for the captcha in points.</value>
		/// <returns>The minimum font size for the captcha in points.</returns>
		[XmlAttribute("minFontSize")]
		public int MinFontSize
		{
			// Nothing here checks that the minimum stays at or below MaxFontSize; a value set from
			// XML is kept as given.
			get { return this.minFontSize; }
			set { this.minFontSize = value; }
		}
		/// <summary>
		/// Gets or sets the maximum font size for the captcha in points.
		/// </summary>
		/// <value>The maximum font size for the captcha in points.</value>
		/// <returns>The maximum font size for the captcha in points.</returns>
		[XmlAttribute("maxFontSize")]
		public int MaxFontSize
		{
			get { return this.maxFontSize; }
			set { this.maxFontSize = value; }
		}
		/// <summary>
		/// Gets or sets the number of random noise lines.
		/// </summary>
		/// <value>Number of random noise lines.</value>
		/// <returns>Number of random noise lines.</returns>
		[XmlAttribute("noiseLinesCount")]
		public int NoiseLinesCount
		{
			get { return this.noiseLinesCount; }
			set { this.noiseLinesCount = value; }
		}
		/// <summary>
		/// Gets or sets the amount of noise that is drawn all over the captcha image.
		/// </summary>
		/// <value>One of <see cref="ADM_WEBUI_NOISELEVEL_ENUM"/> values.</value>
		/// <returns>One of <see cref="ADM_WEBUI_NOISELEVEL_ENUM"/> values.</returns>
		[XmlIgnore]
		public ADM_WEBUI_NOISELEVEL_ENUM NoiseLevel
		{
			// Serialized through NoiseLevelInternal as an integer.
			get { return this.noiseLevel; }
			set { this.noiseLevel = value; }
		}
		/// <summary>
		/// Gets or sets the type and amount of distortion applied to each character.
		/// </summary>
		/// <value>One of <see cref="ADM_WEBUI_FONTDISTORTIONLEVEL_ENUM"/> values.</value>
		/// <returns>One of <see cref="ADM_WEBUI_FONTDISTORTIONLEVEL_ENUM"/> values.</returns>
		[XmlIgnore]
		public ADM_WEBUI_FONTDISTORTIONLEVEL_ENUM FontDistortionLevel
		{
			// Serialized through FontDistortionLevelInternal as an integer.
			get { return this.fontDistortionLevel; }
			set { this.fontDistortionLevel = value; }
		}
		/// <summary>
		/// Gets or sets the height in pixels of vertical font waves.
		/// </summary>
		/// <value>The vertical wave amplitude.</value>
		/// <returns>The vertical wave amplitude.</returns>
		[XmlAttribute("verticalWaveAmplitude")]
		public int VerticalWaveAmplitude
		{
			get { return this.verticalWaveAmplitude; }
			set { this.verticalWaveAmplitude = value; }
		}
		/// <summary>
		/// Gets or sets the width in pixels of horizontal font waves.
		/// </summary>
		/// <value>The horizontal wave amplitude.</value>
		/// <returns>The horizontal wave amplitude.</returns>
		[XmlAttribute("horizontalWaveAmplitude")]
		public int HorizontalWaveAmplitude
		{
			get { return this.horizontalWaveAmplitude; }
			set { this.horizontalWaveAmplitude = value; }
		}

		/// <summary>
		/// Gets or sets the font style for the captcha as an integer value.
		/// </summary>
		/// <remarks>
		/// Used for XML serialization.
		/// </remarks>
		/// <value>An integer that specifies font style state for the captcha.</value>
		/// <returns>An integer that specifies whether font style is regular, italic or bold.</returns>
		[XmlAttribute("fontStyle")]
		public int FontStyleInternal
		{
			get
			{
				// The enum is stored as its integer so the XML attribute holds a number.
				return (int) this.fontStyle;
			}
			set
			{
				// Any integer is accepted, even one with no matching enum member.
				this.fontStyle = (ADM_WEBUI_FONTSTYLE_ENUM) value;
			}
		}

		/// <summary>
		/// Gets or sets the noise level for the captcha as an integer value.
		/// </summary>
		/// <remarks>
		/// Used for XML serialization.
		/// </remarks>
		/// <value>An integer that specifies the amount of noise that is drawn all over the captcha image.</value>
		/// <returns>An integer that specifies the amount of noise that is drawn all over the captcha image.</returns>
		[XmlAttribute("noiseLevel")]
		public int NoiseLevelInternal
		{
			get
			{
				return (int) this.noiseLevel;
			}
			set
			{
				// No range check; an unknown number becomes an undefined enum value.
				this.noiseLevel = (ADM_WEBUI_NOISELEVEL_ENUM) value;
			}
		}

		/// <summary>
		/// Gets or sets the font distortion level for the captcha as an integer value.
		/// </summary>
		/// <remarks>
		/// Used for XML serialization.
		/// </remarks>
		/// <value>An integer that specifies the type and amount of distortion applied to each character.</value>
		/// <returns>An integer that specifies the type and amount of distortion applied to each character.</returns>
		[XmlAttribute("fontDistortionLevel")]
		public int FontDistortionLevelInternal
		{
			get
			{
				return (int) this.fontDistortionLevel;
			}
			set
			{
				// No range check; an unknown number becomes an undefined enum value.
				this.fontDistortionLevel = (ADM_WEBUI_FONTDISTORTIONLEVEL_ENUM) value;
			}
		}
		#endregion

		#region Private properties

		/// <summary>
		/// These enums default to the first member (value zero), not to their Default constants,
		/// because they have no initializers.
		/// </summary>
		private ADM_WEBUI_FONTSTYLE_ENUM fontStyle;
		private ADM_WEBUI_NOISELEVEL_ENUM noiseLevel;
		private ADM_WEBUI_FONTDISTORTIONLEVEL_ENUM fontDistortionLevel;
		#endregion

		#region Private fields

		/// <summary>
		/// Initializers give the defaults when an XML attribute is missing, since XmlSerializer
		/// sets only the attributes present.
		/// </summary>
		private int captchaWidth = CaptchaWidthDefault;
		private int captchaHeight = CaptchaHeightDefault;
		private string fontFamilyName = FontFamilyNameDefault;
		private int backgroundColor = BackgroundColorDefault;
		private int fontColor = FontColorDefault;
		private int noiseLinesColor = NoiseLinesColorDefault;
		private int noiseColor = NoiseColorDefault;
		private string charSet = CharSetDefault;
		private int captchaLength = CaptchaLengthDefault;
		private int minFontSize = MinFontSizeDefault;
		private int maxFontSize = MaxFontSizeDefault;
		private int noiseLinesCount = NoiseLinesCountDefault;
		private int verticalWaveAmplitude = VerticalWaveAmplitudeDefault;
		private int horizontalWaveAmplitude = HorizontalWaveAmplitudeDefault;
		#endregion
	}
}
