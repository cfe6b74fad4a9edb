/*
 * Keeps the web interface's brand colours and logo flag, which a brandable UI element stores as
 * CSS key/value strings, in a dictionary of System.Drawing colours keyed by the names in
 * WebInterfaceBrandableNames. GetBranableColors parses the element's values over a copy of the
 * default colours. Load replaces the in-memory map with that result, IsModified compares against
 * it, and Save writes every colour back as an HTML colour string. Each instance always holds all
 * eight keys, which the colour properties rely on when they index the dictionary.
 */
using System;
using System.Configuration;
using System.Drawing;
using System.Collections.Generic;
using Daldalio.Adaxes.Web.UI.Configuration.Utils;

namespace Daldalio.Adaxes.Web.UI.Configuration.Settings
{
    internal static class WebInterfaceBrandableNames
    {
        /// <summary>
        /// These constants are the keys of the element's CustomCssValues collection as well as of
        /// the colour dictionaries.
        /// </summary>
        public const string NavigationPanelBackColor = "NavigationPanel.BackColor";
        public const string NavigationPanelTextColor = "NavigationPanel.FontColor";
        public const string InactiveTabBackColor = "MainMenu.NoneSelected.BackColor";
        public const string InactiveTabTextColor = "MainMenu.NoneSelected.FontColor";
        public const string ActiveTabBackColor = "MainMenu.Selected.BackColor";
        public const string ActiveTabTextColor = "MainMenu.Selected.FontColor";
        public const string DefaultButtonBackgroundColor = "DefaultButton.BackColor";
        public const string FormCaptionBackgroundColor = "DefaultPane.BackColor";

        /// <summary>
        /// Built on first access and then shared; the shown callers copy it into their own
        /// dictionaries rather than changing it.
        /// </summary>
        private static Dictionary<string, Color> defaultColorsMap;
        public static IDictionary<string, Color> DefaultColors
        {
            get
            {
                if (defaultColorsMap == null)
                {
                    defaultColorsMap = CreateDefaultColorsMap();
                }
                return defaultColorsMap;
            }
        }

        private static Dictionary<string, Color> CreateDefaultColorsMap()
        {
            return new Dictionary<string, Color>()
                {
                    { NavigationPanelBackColor,         Color.FromArgb(79, 101, 126) },
                    { NavigationPanelTextColor,         Color.FromArgb(255, 255, 255) },
                    { InactiveTabBackColor,             Color.FromArgb(163, 175, 193) },
                    { InactiveTabTextColor,             Color.FromArgb(255, 255, 255) },
                    { ActiveTabBackColor,               Color.FromArgb(79, 101, 126) },
                    { ActiveTabTextColor,               Color.FromArgb(255, 255, 255) },
                    { DefaultButtonBackgroundColor,     Color.FromArgb(211, 76, 35) },
                    { FormCaptionBackgroundColor,       Color.FromArgb(236, 238, 242) }
                };
        }
    }


    internal class WebInterfaceBrandableSettings : WebInterfaceSettingsImpl
    {
        private Web.Configuration.BrandableUIElement brandableElement;
        /// <summary>
        /// Always has exactly the eight default keys, since it starts as a copy of the defaults and
        /// is only replaced or refilled from maps built the same way. The indexers in the colour
        /// properties would throw on a missing key.
        /// </summary>
        private Dictionary<string, Color> brandableColors;
        private bool displayLogo;

        public WebInterfaceBrandableSettings(string configurationType)
            : base(configurationType)
        {
            this.brandableColors = new Dictionary<string, Color>(WebInterfaceBrandableNames.DefaultColors);
        }

        public bool DisplayLogo
        {
            get { return displayLogo; }
            set { displayLogo = value; }
        }

        public Color NavigationPanelBackColor
        {
            get { return brandableColors[WebInterfaceBrandableNames.NavigationPanelBackColor]; }
            set { brandableColors[WebInterfaceBrandableNames.NavigationPanelBackColor] = value; }
        }

        public Color NavigationPanelTextColor
        {
            get { return brandableColors[WebInterfaceBrandableNames.NavigationPanelTextColor]; }
            set { brandableColors[WebInterfaceBrandableNames.NavigationPanelTextColor] = value; }
        }

        public Color ActiveTabBackColor
        {
            get { return brandableColors[WebInterfaceBrandableNames.ActiveTabBackColor]; }
            set { brandableColors[WebInterfaceBrandableNames.ActiveTabBackColor] = value; }
        }

        public Color ActiveTabTextColor
        {
            get { return brandableColors[WebInterfaceBrandableNames.ActiveTabTextColor]; }
            set { brandableColors[WebInterfaceBrandableNames.ActiveTabTextColor] = value; }
        }

        public Color InactiveTabBackColor
        {
            get { return brandableColors[WebInterfaceBrandableNames.InactiveTabBackColor]; }
            set { brandableColors[WebInterfaceBrandableNames.InactiveTabBackColor] = value; }
        }

        public Color InactiveTabTextColor
        {
            get { return brandableColors[WebInterfaceBrandableNames.InactiveTabTextColor]; }
            set { brandableColors[WebInterfaceBrandableNames.InactiveTabTextColor] = value; }
        }

        public Color DefaultButtonBackgroundColor
        {
            get { return brandableColors[WebInterfaceBrandableNames.DefaultButtonBackgroundColor]; }
            set { brandableColors[WebInterfaceBrandableNames.DefaultButtonBackgroundColor] = value; }
        }

        public Color FormCaptionBackgroundColor
        {
            get { return brandableColors[WebInterfaceBrandableNames.FormCaptionBackgroundColor]; }
            set { brandableColors[WebInterfaceBrandableNames.FormCaptionBackgroundColor] = value; }
        }

        /// <summary>
        /// Entries whose key is not one of the defaults are ignored, and a value FromHtml cannot
        /// convert leaves the default in place. For example, 'DefaultButton.BackColor' = '#FF0000'
        /// replaces the (211, 76, 35) default with red, while an unparsable value for that key
        /// keeps (211, 76, 35).
        /// </summary>
        private static Dictionary<string, Color> GetBranableColors(Web.Configuration.BrandableUIElement element)
        {
            Dictionary<string, Color> colorMap = new Dictionary<string, Color>(WebInterfaceBrandableNames.DefaultColors);
            foreach (KeyValueConfigurationElement item in element.CustomCssValues)
            {
                if (colorMap.ContainsKey(item.Key))
                {
                    try
                    {
                        colorMap[item.Key] = ColorTranslator.FromHtml(item.Value);
                    }
                    catch (Exception) { /* cannot convert to color */ }
                }
            }
            return colorMap;
        }

        public override object ConfigurationObject
        {
            get
            {
                return brandableElement;
            }
            set
            {
                brandableElement = value as Web.Configuration.BrandableUIElement;
                if (brandableElement == null)
                    ExceptionThrowHelper.ThrowConfigElementInvalidCastException(typeof(Web.Configuration.BrandableUIElement));
            }
        }

        public override bool IsModified()
        {
            ExceptionThrowHelper.ThrowIfConfigElementIsNull(brandableElement);
            Dictionary<string, Color> elementBrandableColors = GetBranableColors(brandableElement);
            foreach (var keyValue in this.brandableColors)
            {
                Color formColor;
                // Color equality compares name and known-colour state as well as ARGB, so a colour
                // parsed from a named value can differ from one built by FromArgb with the same
                // channels.
                if (!elementBrandableColors.TryGetValue(keyValue.Key, out formColor) || formColor != keyValue.Value)
                {
                    return true;
                }
            }
            // Colours are checked first; the logo flag decides only when all colours match.
            return brandableElement.DisplayLogo != this.displayLogo;
        }

        public override void Load()
        {
            ExceptionThrowHelper.ThrowIfConfigElementIsNull(brandableElement);
            this.displayLogo = brandableElement.DisplayLogo;
            // The old map is cleared and then replaced by a freshly parsed one holding all default
            // keys.
            this.brandableColors.Clear();
            this.brandableColors = GetBranableColors(brandableElement);
        }

        public override void Save()
        {
            ExceptionThrowHelper.ThrowIfConfigElementIsNull(brandableElement);

            brandableElement.DisplayLogo = this.displayLogo;
            foreach (var keyValue in this.brandableColors)
            {
                // Remove comes before Add so the entry ends up holding only the newly written
                // value; keys not yet present are simply added.
                brandableElement.CustomCssValues.Remove(keyValue.Key);
                // ToHtml gives a name for named or known colours and a '#RRGGBB' form otherwise,
                // which FromHtml reads back on load.
                brandableElement.CustomCssValues.Add(keyValue.Key, ColorTranslator.ToHtml(keyValue.Value));
            }
        }

        public override void CopyTo(object copy)
        {
            WebInterfaceBrandableSettings brandableData = copy as WebInterfaceBrandableSettings;
            if (brandableData == null)
            {
                return;
            }
            brandableData.DisplayLogo = this.displayLogo;
            // The target keeps its own dictionary instance and receives the values, so later edits
            // on either object stay separate.
            brandableData.brandableColors.Clear();
            foreach (var keyValue in this.brandableColors)
            {
                brandableData.brandableColors[keyValue.Key] = keyValue.Value;
            }
        }
    }
}
