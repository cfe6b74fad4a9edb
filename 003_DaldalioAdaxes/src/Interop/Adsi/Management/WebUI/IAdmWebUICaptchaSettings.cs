/*
 * Defines how a captcha image is drawn: its size, font, colors, character set and length, font
 * size range, noise and distortion, and wave amplitudes.
 */
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI
{
    /// <summary>
    /// Represents settings for captcha.
    /// </summary>
    [ComVisible(true)]
    [Guid("0447B1A1-81CF-51C0-8402-75FD290562DE")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUICaptchaSettings
    {
        int CaptchaWidth { get; set; }

        int CaptchaHeight { get; set; }

        ADM_WEBUI_FONTSTYLE_ENUM FontStyle { get; set; }

        string FontFamilyName { get; set; }

        /// <summary>
        /// The colors are plain int values, and the interface gives no color format.
        /// </summary>
        int BackgroundColor { get; set; }

        int FontColor { get; set; }

        int NoiseLinesColor { get; set; }

        int NoiseColor { get; set; }

        string CharSet { get; set; }

        int CaptchaLength { get; set; }

        /// <summary>
        /// MinFontSize and MaxFontSize form a range, but nothing in the interface keeps Min at or
        /// below Max.
        /// </summary>
        int MinFontSize { get; set; }

        int MaxFontSize { get; set; }

        /// <summary>
        /// NoiseLinesCount is a count, while NoiseLevel and FontDistortionLevel are enum levels.
        /// </summary>
        int NoiseLinesCount { get; set; }

        ADM_WEBUI_NOISELEVEL_ENUM NoiseLevel { get; set; }

        ADM_WEBUI_FONTDISTORTIONLEVEL_ENUM FontDistortionLevel { get; set; }

        int VerticalWaveAmplitude { get; set; }

        int HorizontalWaveAmplitude { get; set; }
    }
}
