/*
 * Keeps the boolean editor's view model consistent. The constructor caches the names of the three
 * mode flags, registers a validation rule on the custom false text, subscribes to the model's
 * PropertyChanged and runs one full sync. After that, a change to any mode flag runs only the
 * matching update method. That method rewrites the opposite flag, the panel visibility and the
 * preview check state. Those writes can raise PropertyChanged again, so one change can chain into
 * further updates through the same handler. Validation is separate and only compares the effective
 * true and false texts.
 */
using System;
using System.ComponentModel;
using Daldalio.Adaxes.Web.UI.Configuration.Utils.Extensions;
using Daldalio.Adaxes.WinForms.Common.MVP;

namespace Daldalio.Adaxes.Web.UI.Configuration.Controls.SectionFieldParams.BoolParameters
{
    internal class Presenter : PresenterBase<ViewModel>
    {
        private const StringComparison oic = StringComparison.OrdinalIgnoreCase;

        private static readonly StringComparer cmp = StringComparer.OrdinalIgnoreCase;

        /// <summary>
        /// Property names taken from ViewModel lambdas. The handler below compares them, ignoring
        /// case, with PropertyChangedEventArgs.PropertyName.
        /// </summary>
        private readonly string isDropDownSelectedScope;
        private readonly string isSimpleCheckSelectedScope;
        private readonly string isTristateCheckSelectedScope;

        private readonly string customFalseTextScope;

        public Presenter(ViewModel model)
            : base(model)
        {
            isDropDownSelectedScope = ViewModelBase.GetPropertyName<ViewModel>(vm => vm.IsDropDownSelected);
            isSimpleCheckSelectedScope = ViewModelBase.GetPropertyName<ViewModel>(vm => vm.IsSimpleCheckSelected);
            isTristateCheckSelectedScope = ViewModelBase.GetPropertyName<ViewModel>(vm => vm.IsTristateCheckSelected);
            customFalseTextScope = ViewModelBase.GetPropertyName<ViewModel>(vm => vm.CustomFalseText);

            // The rule is keyed to the CustomFalseText scope, so the error is raised under that
            // scope even when the true text causes the clash.
            Rules.Add(customFalseTextScope, ValidateCustomFalseText);

            Model.PropertyChanged += UpdateModel;

            // Initial sync, so visibility and the preview match the flags the model already
            // carries before any event fires.
            UpdateModel();
        }

        /// <summary>
        /// Returns null when there is no error. Blank texts fall back to the default strings, and
        /// then both are trimmed and compared ignoring case. For example, true "On" with false " on
        /// " gives "On" and "on", which match and produce the error.
        /// </summary>
        private IErrorInfo ValidateCustomFalseText(string scope)
        {
            if (Model == null)
                return null;
            if (!Model.IsDropDownSelected)
                return null;

            // Leaving both texts blank means the defaults are used, so there is nothing to
            // compare.
            if (Model.CustomFalseText.IsEmpty() && Model.CustomTrueText.IsEmpty())
                return null;

            var trueText = (Model.CustomTrueText ?? "").Trim();
            if (trueText.IsEmpty())
                trueText = ViewModel.DefaultTrueText;
            var falseText = (Model.CustomFalseText ?? "").Trim();
            if (falseText.IsEmpty())
                falseText = ViewModel.DefaultFalseText;
            if (!cmp.Equals(trueText, falseText))
                return null;

            var error = ErrorInfo.CreateError(scope, Resources.Strings.CustomBoolValueWrongTitle,
                Resources.Strings.CustomBoolValueWrongText);
            return error;
        }

        /// <summary>
        /// Assigning IsSimpleCheckSelected can notify the handler. The handler then runs
        /// UpdateSimpleCheckboxSelected, which writes IsDropDownSelected back to its current value,
        /// so the two flags stay opposite.
        /// </summary>
        private void UpdateDropDownSelected()
        {
            if (Model == null)
                return;

            var isDDSelected = Model.IsDropDownSelected;
            Model.IsDropDownPanelVisible = isDDSelected;
            Model.IsDropDownPreviewPanelVisible = isDDSelected;

            Model.IsSimpleCheckSelected = !isDDSelected;
        }

        private void UpdateSimpleCheckboxSelected()
        {
            if (Model == null)
                return;

            var isSimpleCheckSelected = Model.IsSimpleCheckSelected;
            Model.IsTristateCheckPanelVisible = isSimpleCheckSelected;
            Model.IsCheckPreviewPanelVisible = isSimpleCheckSelected;
            Model.IsDropDownSelected = !isSimpleCheckSelected;
            // The tristate flag only affects the preview while a checkbox mode is active.
            // Indeterminate shows the third state.
            if (isSimpleCheckSelected)
            {
                if (Model.IsTristateCheckSelected)
                    Model.PreviewCheckState = System.Windows.Forms.CheckState.Indeterminate;
                else
                    Model.PreviewCheckState = System.Windows.Forms.CheckState.Checked;
            }
        }

        /// <summary>
        /// Unlike the other two updates, this one also sets IsDropDownPanelVisible, and it derives
        /// it from the simple-check flag rather than the drop-down flag.
        /// </summary>
        private void UpdateTristateCheckSelected()
        {
            if (Model == null)
                return;

            var isSimpleCheckSelected = Model.IsSimpleCheckSelected;
            if (isSimpleCheckSelected)
            {
                Model.IsDropDownSelected = false;
                if (Model.IsTristateCheckSelected)
                    Model.PreviewCheckState = System.Windows.Forms.CheckState.Indeterminate;
                else
                    Model.PreviewCheckState = System.Windows.Forms.CheckState.Checked;
            }
            Model.IsDropDownPanelVisible = !isSimpleCheckSelected;
            Model.IsCheckPreviewPanelVisible = isSimpleCheckSelected;
        }

        /// <summary>
        /// Order matters: the drop-down flag is resolved first and drives the simple-check flag,
        /// which the last two steps read.
        /// </summary>
        public void UpdateModel()
        {
            UpdateDropDownSelected();
            UpdateSimpleCheckboxSelected();
            UpdateTristateCheckSelected();
        }

        private void UpdateModel(object sender, PropertyChangedEventArgs e)
        {
            // Changes to any other property, including the custom texts, are ignored. A null name
            // matches none of the three.
            var propname = e.PropertyName;
            if (isDropDownSelectedScope.Equals(propname, oic))
                UpdateDropDownSelected();
            else if (isSimpleCheckSelectedScope.Equals(propname, oic))
                UpdateSimpleCheckboxSelected();
            else if (isTristateCheckSelectedScope.Equals(propname, oic))
                UpdateTristateCheckSelected();
        }
    }
}
