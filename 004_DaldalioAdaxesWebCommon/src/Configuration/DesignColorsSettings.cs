/*
 * Holds eight interface colors as plain integers in a serializable object that does not change
 * after construction. They cover two accents, action buttons, pane background and border, selected
 * item background and border, and errors and alerts. Values pass through unchanged, and no format
 * or range is checked.
 */
using System;

namespace Daldalio.Adaxes.Web.Common.Configuration
{
    [Serializable]
    public class DesignColorsSettings
    {
        private readonly int accent1Color;
        private readonly int accent2Color;
        private readonly int actionButtonsColor;
        private readonly int panesBackgroundColor;
        private readonly int panesBorderColor;
        private readonly int selectedItemBackgroundColor;
        private readonly int selectedItemBorderColor;
        private readonly int errorsAndAlertsColor;

        /// <summary>
        /// All arguments are int and positional, so their order must match the field order exactly;
        /// swapping two of them still compiles.
        /// </summary>
        public DesignColorsSettings(int accent1Color, int accent2Color, int actionButtonsColor, int panesBackgroundColor,
            int panesBorderColor, int selectedItemBackgroundColor, int selectedItemBorderColor,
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
        /// The properties only read the stored fields; a new color set requires a new instance.
        /// </summary>
        public int Accent1Color
        {
            get { return accent1Color; }
        }

        public int Accent2Color
        {
            get { return accent2Color; }
        }

        public int ActionButtonsColor
        {
            get { return actionButtonsColor; }
        }

        public int PanesBackgroundColor
        {
            get { return panesBackgroundColor; }
        }

        public int PanesBorderColor
        {
            get { return panesBorderColor; }
        }

        public int SelectedItemBackgroundColor
        {
            get { return selectedItemBackgroundColor; }
        }

        public int SelectedItemBorderColor
        {
            get { return selectedItemBorderColor; }
        }

        public int ErrorsAndAlertsColor
        {
            get { return errorsAndAlertsColor; }
        }
    }
}
