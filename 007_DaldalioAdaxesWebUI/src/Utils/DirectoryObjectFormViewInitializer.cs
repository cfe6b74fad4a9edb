/*
 * Applies default styles and settings to a form view, its sections and each property editor, and
 * lets the caller run extra setup on every editor. Most values are set only when missing: a null
 * or empty string, an empty Unit, or a tooltip length of zero. The icon URLs, icon sizes and
 * loading icon URL are assigned unconditionally, so values given for them earlier are replaced.
 * Each editor gets its defaults from InitPropertyEditor before the optional callback runs, so the
 * callback can change those defaults.
 */
using System;
using System.Web.UI.WebControls;
using Daldalio.Adaxes.Web.UI.ManageDirectory.Controls;

namespace Daldalio.Adaxes.Web.UI.Utils
{
    /// <summary>
    /// Called once per property editor after its defaults are set. Passing null to InitFormView
    /// skips it.
    /// </summary>
    public delegate void InitPropertyEditorCallback(PropertyEditor editor);

    /// <summary>
    /// Provides static members that initializes a <see cref="DirectoryObjectFormView"/> control.
    /// </summary>
    public static class DirectoryObjectFormViewInitializer
    {
        /// <summary>
        /// Initializes all form view child elements by default values. 
        /// If element does not have exact element set then default value for this element
        /// will be applied.
        /// </summary>
        /// <param name="formView">The form view to intialize.</param>
        public static void InitFormView(DirectoryObjectFormView formView, InitPropertyEditorCallback initPropertyCallback)
        {
            // A null form view throws before any property is touched.
            if (formView == null)
            {
                throw new ArgumentNullException("formView");
            }

            if (String.IsNullOrEmpty(formView.CssClass))
            {
                formView.CssClass = "form";
            }
            if (String.IsNullOrEmpty(formView.PropertyPatternsToolTipCssClass))
            {
                formView.PropertyPatternsToolTipCssClass = "toolTip propertyToolTip";
            }
            // The width counts as unset only when the Unit is empty; any explicit value is kept.
            if (formView.PropertyPatternsToolTipWidth.IsEmpty)
            {
                formView.PropertyPatternsToolTipWidth = new Unit(320, UnitType.Pixel);
            }
            // Zero is treated as unset, so a maximum length of 0 cannot be kept and becomes 50.
            if (formView.PropertyPatternsToolTipStringMaxLength == 0)
            {
                formView.PropertyPatternsToolTipStringMaxLength = 50;
            }
            if (String.IsNullOrEmpty(formView.ValidatorValidationGroup))
            {
                // Sets a default validation group name when none is given.
                formView.ValidatorValidationGroup = "EditForm";
            }
            if (String.IsNullOrEmpty(formView.LoadingPanelCssClass))
            {
                formView.LoadingPanelCssClass = "loadingPanel";
            }
            if (String.IsNullOrEmpty(formView.SaveButtonCssClass))
            {
                formView.SaveButtonCssClass = "button bold";
            }
            if (String.IsNullOrEmpty(formView.CancelButtonCssClass))
            {
                formView.CancelButtonCssClass = "button";
            }
            // Assigned on every call whatever the previous value. The icon size below is 15 px
            // wide by 16 px high.
            formView.PropertyPatternsIconUrl = @"~/Images/constraint.info.png";
            formView.PropertyPatternsConflictIconUrl = @"~/Images/constraint.conflict.png";
            formView.PropertyPatternsDisabledIconUrl = @"~/Images/constraint.disabled.png";
            formView.PropertyPatternsIconHeight = new Unit(16, UnitType.Pixel);
            formView.PropertyPatternsIconWidth = new Unit(15, UnitType.Pixel);
            formView.LoadingIconUrl = @"~/Images/loading.gif";

            // Each section is styled before its editors are visited.
            foreach (DirectoryObjectFormViewSection section in formView.Sections)
            {
                // Set section properties.
                if (String.IsNullOrEmpty(section.CssClass))
                {
                    section.CssClass = "section";
                }
                if (String.IsNullOrEmpty(section.TriggerPanelCssClass))
                {
                    section.TriggerPanelCssClass = "trigger";
                }
                if (String.IsNullOrEmpty(section.TitlePanelCssClass))
                {
                    section.TitlePanelCssClass = "title";
                }

                // Set sections' editor properties.
                foreach (PropertyEditor editor in section.Editors)
                {
                    InitPropertyEditor(editor);
                    // The callback runs after the defaults, so it sees them and can override them
                    // for this editor.
                    if (initPropertyCallback != null) initPropertyCallback.Invoke(editor);
                }
            }
        }

        /// <summary>
        /// Fills missing cell classes ("first" for names, "second" for values) and widths (130 px
        /// for names, 500 px for values). A width counts as missing only when its Unit is empty.
        /// </summary>
        private static void InitPropertyEditor(PropertyEditor editor)
        {
            if (String.IsNullOrEmpty(editor.PropertyNameCellCssClass))
            {
                editor.PropertyNameCellCssClass = "first";
            }
            if (String.IsNullOrEmpty(editor.PropertyValuesCellCssClass))
            {
                editor.PropertyValuesCellCssClass = "second";
            }
            if (editor.PropertyNameCellWidth.IsEmpty)
            {
                editor.PropertyNameCellWidth = new Unit(130, UnitType.Pixel);
            }
            if (editor.PropertyValuesCellWidth.IsEmpty)
            {
                editor.PropertyValuesCellWidth = new Unit(500, UnitType.Pixel);
            }
        }
    }
}
