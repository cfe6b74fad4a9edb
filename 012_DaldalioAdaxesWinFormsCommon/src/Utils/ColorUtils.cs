using System;
using System.Drawing;
using System.Windows.Forms;

namespace Daldalio.Adaxes.WinForms.Common.Utils
{
	/// <summary>
	/// Helper methods that work with system colors.
	/// </summary>
	public static class ColorUtils
	{
		/// <summary>
		/// Gets the default link color (color of link used on back page).
		/// </summary>
		public static Color LinkColor
		{
			get
			{
				// This colour is fixed and does not follow the system theme.
				return Color.FromArgb(0x64, 0x8b, 0xcb);
			}
		}

		/// <summary>
		/// Gets faded window text color - lighter versiona of <see cref="SystemColors.WindowText"/>
		/// </summary>
		public static Color FadedWindowTextColor
		{
			get
			{
				Color windowText = SystemColors.WindowText;
				return Color.FromArgb(
					AdjustChannel(windowText.R, 1.34),
					AdjustChannel(windowText.G, 1.33),
					AdjustChannel(windowText.B, 1.29));
			}
		}

		private static int AdjustChannel(int nValue, double nPercent)
		{
			// Rounds to the nearest integer, e.g. 100 × 1.34 = 134.5, which gives 134.
			int result = (int)(0.5 + nPercent * nValue);

			// A zero channel would stay zero, so the factor's excess over 1 is applied to 255.
			// Black text gives (87, 84, 74).
			if (nValue == 0 && nPercent > 1)
			{
				result = (int)(0.5 + (nPercent - 1) * 0xff);
			}
			// Results are capped at 255.
			return Math.Min(result, 255);
		}
	}
}
