/*
 * Font style bits, so Bold|Underline is 5; ComVisible exposes the enum to COM clients.
 */
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.TopLevelElements
{
	/// <summary>
	/// Mirrors System.Drawing.FontStyle
	/// </summary>
	[ComVisible(true)]
	[Flags]
	public enum CaptchaFontStyles
	{
		Regular = 0,
		Bold = 1,
		Italic = 2,
		Underline = 4,
		StrikeOut = 8
	}
}
