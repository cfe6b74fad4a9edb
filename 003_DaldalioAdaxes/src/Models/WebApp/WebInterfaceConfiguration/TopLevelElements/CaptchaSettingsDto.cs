using Daldalio.Adaxes.Management;

namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.TopLevelElements
{
	public class CaptchaSettingsDto
	{
		public int CaptchaWidth { get; set; }
		public int CaptchaHeight { get; set; }
		public int CaptchaLength { get; set; }
		public int BackgroundColor { get; set; }
		public string CharSet { get; set; }
		public CaptchaFontDistortions FontDistortionLevel { get; set; }
		public string FontFamilyName { get; set; }
		public CaptchaFontStyles FontStyle { get; set; }
		public int FontColor { get; set; }
		public int MinFontSize { get; set; }
		public int MaxFontSize { get; set; }
		public CaptchaNoiseLevel NoiseLevel { get; set; }
		public int NoiseColor { get; set; }
		public int NoiseLinesCount { get; set; }
		public int NoiseLinesColor { get; set; }
		public int VerticalWaveAmplitude { get; set; }
		public int HorizontalWaveAmplitude { get; set; }

		/// <summary>
		/// Returns a new settings object each time, so callers can change it freely. The character
		/// set leaves out i, j, l, o, 0 and 1. The colors come from WebInterfaceConstants, and font
		/// sizes range from 30 to 50.
		/// </summary>
		public static CaptchaSettingsDto CreateDefault()
		{
			return new CaptchaSettingsDto
			{
				CaptchaWidth = 310,
				CaptchaHeight = 70,
				CaptchaLength = 6,
				BackgroundColor = WebInterfaceConstants.BackgroundColorDefault,
				CharSet = "abcdefghkmnpqrstuvwxyz23456789",
				FontDistortionLevel = CaptchaFontDistortions.None,
				FontFamilyName = "Times New Roman",
				FontStyle = CaptchaFontStyles.Regular,
				FontColor = WebInterfaceConstants.FontColorDefault,
				MinFontSize = 30,
				MaxFontSize = 50,
				NoiseLevel = CaptchaNoiseLevel.None,
				NoiseColor = WebInterfaceConstants.NoiseColorDefault,
				NoiseLinesCount = 5,
				NoiseLinesColor = WebInterfaceConstants.NoiseLinesColorDefault,
				VerticalWaveAmplitude = 10,
				HorizontalWaveAmplitude = 5
			};
		}
	}
}
