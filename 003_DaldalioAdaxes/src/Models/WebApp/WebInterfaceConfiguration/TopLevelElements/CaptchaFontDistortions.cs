/*
 * Distortion levels 0 to 3 marked as Flags; High's value 3 equals Low combined with Medium.
 */
using System;

namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.TopLevelElements
{
	[Flags]
	public enum CaptchaFontDistortions
	{
		None = 0x00000000,
		Low = 0x00000001,
		Medium = 0x00000002,
		High = 0x00000003,
	}
}
