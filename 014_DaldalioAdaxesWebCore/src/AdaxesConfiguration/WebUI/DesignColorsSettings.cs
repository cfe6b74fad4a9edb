#region

using System;

#endregion

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI
{
    /// <summary>
    /// Encapsulates webworkspace  color settings for designing the web site.
    /// </summary>
    [Serializable]
    public class DesignColorsSettings
    {
        /// <summary>
        /// Each colour is stored as a plain int with no range check, so any value the caller passes
        /// is kept as is.
        /// </summary>
        private readonly int accent1Color;
        private readonly int accent2Color;
        private readonly int actionButtonsColor;
        private readonly int panesBackgroundColor;
        private readonly int panesBorderColor;
        private readonly int selectedItemBackgroundColor;
        private readonly int selectedItemBorderColor;
        private readonly int errorsAndAlertsColor;

        /// <summary>
        /// All eight colours are required and stored unchanged. The parameters are positional and
        /// all int, so swapping two arguments still compiles and silently moves a colour to the
        /// wrong role.
        /// </summary>
        public DesignColorsSettings(int accent1Color,
                                    int accent2Color,
                                    int actionButtonsColor,
                                    int panesBackgroundColor,
                                    int panesBorderColor,
                                    int selectedItemBackgroundColor,
                                    int selectedItemBorderColor,
                                    int errorsAndAlertsColor)
        {
            this.accent1Color = accent1Color;
            this.accent2Color = accent2Color;
            this.actionButtonsColor = actionButtonsColor;
            this.panesBackgroundColor = panesBackgroundColor;
            this.panesBorderColor = panesBorderColor;
            this.selectedItemBackgroundColor = selectedItemBackgroundColor;
            this.selectedItemBorderColor = selectedItemBorderColor;
            this.errorsAndAlertsColor = errorsAndAlertsColor;
        }

        /// <summary>
        /// Gets an accent 1 color of the webworkspace .
        /// </summary>
        public int Accent1Color => accent1Color;

        /// <summary>
        /// Gets an accent 2 color of the webworkspace .
        /// </summary>
        public int Accent2Color => accent2Color;

        /// <summary>
        /// Gets the action buttons color of the webworkspace .
        /// </summary>
        public int ActionButtonsColor => actionButtonsColor;

        /// <summary>
        /// Gets the panes background color of the webworkspace .
        /// </summary>
        public int PanesBackgroundColor => panesBackgroundColor;

        /// <summary>
        /// Gets the panes border color of the webworkspace .
        /// </summary>
        public int PanesBorderColor => panesBorderColor;

        /// <summary>
        /// Gets the background color for the selected header under the navigation tree
        /// and for the selected item in the tree.
        /// </summary>
        public int SelectedItemBackgroundColor => selectedItemBackgroundColor;

        /// <summary>
        /// Gets the selected item border color.
        /// </summary>
        public int SelectedItemBorderColor => selectedItemBorderColor;

        /// <summary>
        /// Gets the errors and alerts color of the webworkspace .
        /// </summary>
        public int ErrorsAndAlertsColor => errorsAndAlertsColor;
    }
}
