/*
 * Migrates the first accent color of the web UI design from a legacy BrandableUIElement and writes
 * a full palette of eight RGB defaults. MigrateCore parses the custom CSS value for the navigation
 * panel background as an HTML color. It darkens that color when it is too light and stores it
 * through Transform.CreateRgbColorValue. No other color is migrated.
 */
using System;
using System.Drawing;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Migration.LegacyConfiguration;

namespace Daldalio.Adaxes.Web.Migration.Migrators
{
	internal class DesignColorsSettingsMigrator : MigratorBase
	{
		private IAdmWebUIDesignColorsSettings target;

		public DesignColorsSettingsMigrator(IAdmWebUIDesignColorsSettings target)
		{
			if (target == null)
			{
				throw new ArgumentNullException(nameof(target));
			}

			this.target = target;
		}

		// ReSharper disable once SuggestBaseTypeForParameter
		protected override void MigrateCore(object source)
		{
			var srcElement = (BrandableUIElement)source;

			using (new SectionMark("GetSourceColors"))
			{
				using (new SectionMark("Accent1Color"))
				{
					// The lookup result is used without a null check, so this key is expected in
					// CustomCssValues; ColorTranslator.FromHtml then throws on a value it cannot
					// parse.
					string val = srcElement.CustomCssValues["NavigationPanel.BackColor"].Value;

					// "#4F657E" is treated as the old default and skipped, so Accent1Color
					// keeps its current value.
					if (!StringComparer.Ordinal.Equals("#4F657E", val))
					{
						Color color = ColorTranslator.FromHtml(val);
						color = EnsureNotLight(color);

						target.Accent1Color = Transform.CreateRgbColorValue(color.R, color.G, color.B);
					}

					return;
				}
			}
		}

		protected override void SetDefaultsCore()
		{
			target.Accent1Color = Transform.CreateRgbColorValue(2, 136, 209);
			target.Accent2Color = Transform.CreateRgbColorValue(43, 87, 154);
			target.ActionButtonsColor = Transform.CreateRgbColorValue(33, 150, 243);
			target.PanesBackgroundColor = Transform.CreateRgbColorValue(250, 250, 250);
			target.PanesBorderColor = Transform.CreateRgbColorValue(221, 221, 221);
			target.SelectedItemBackgroundColor = Transform.CreateRgbColorValue(201, 224, 247);
			target.SelectedItemBorderColor = Transform.CreateRgbColorValue(98, 162, 228);
			target.ErrorsAndAlertsColor = Transform.CreateRgbColorValue(176, 60, 63);
		}

		/// <summary>
		/// Prevent very light custom colors.
		/// </summary>
		private static Color EnsureNotLight(Color color)
		{
			// The threshold is an average channel of 155. For example, (200, 180, 100) sums to
			// 480, which is at least 465, so each channel is reduced, while a color summing to 464
			// is returned unchanged.
			if (color.R + color.G + color.B >= 3 * 155)
			{
				byte r = MakeColorPartDarker(color.R);
				byte g = MakeColorPartDarker(color.G);
				byte b = MakeColorPartDarker(color.B);

				// Only R, G and B are read afterwards by MigrateCore, so the alpha given here
				// never reaches the target.
				return Color.FromArgb(0, r, g, b);
			}

			return color;
		}

		private static byte MakeColorPartDarker(byte val)
		{
			if (val == 0)
			{
				return val;
			}

			// Removes 20 percent, truncated: 255 loses 51 and becomes 204, 200 loses 40 and
			// becomes 160, and any value from 1 to 4 loses nothing. This is a single pass, so
			// white becomes (204, 204, 204).
			byte reduction = (byte)(val * 0.2f);
			return (byte)(val - reduction);
		}
	}
}
