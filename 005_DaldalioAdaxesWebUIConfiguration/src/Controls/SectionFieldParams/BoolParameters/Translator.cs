/*
 * Converts the boolean editor settings between the string dictionary they are stored in and the
 * ViewModel. Reading maps the boolParameters mode name onto the three selection flags and copies
 * both custom texts. Writing emits the mode name and, only in drop-down mode, the custom texts
 * that differ from the defaults.
 */
using Daldalio.Adaxes.Web.ManageDirectory;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq.Expressions;

namespace Daldalio.Adaxes.Web.UI.Configuration.Controls.SectionFieldParams.BoolParameters
{
    internal static class Translator
    {
        private const StringComparison oic = StringComparison.OrdinalIgnoreCase;

        private static readonly StringComparer cmp = StringComparer.OrdinalIgnoreCase;

        internal static ViewModel Translate(Dictionary<string, string> data)
        {
            var vm = new ViewModel();
            // Keys are matched ignoring case and unknown keys are skipped. A missing
            // boolParameters entry leaves all three flags false.
            foreach (var key in data.Keys)
            {
                var val = data[key];
                if ("boolParameters".Equals(key, oic))
                {
                    BooleanEditorMode mode;
                    try
                    {
                        // Name matching is case-sensitive here. Any failure, such as a null,
                        // misspelled or differently cased name, falls back to DropDown.
                        mode = (BooleanEditorMode)Enum.Parse(typeof(BooleanEditorMode), val, false);
                    }
                    catch
                    {
                        mode = BooleanEditorMode.DropDown;
                    }
                    // Tristate mode sets only IsTristateCheckSelected and leaves
                    // IsSimpleCheckSelected false. A mode other than these three leaves all three
                    // flags false.
                    vm.IsDropDownSelected = mode == BooleanEditorMode.DropDown;
                    vm.IsSimpleCheckSelected = mode == BooleanEditorMode.SimpleCheckbox;
                    vm.IsTristateCheckSelected = mode == BooleanEditorMode.TristateCheckbox;
                }
                else if ("customTrueText".Equals(key, oic))
                    vm.CustomTrueText = val;
                else if ("customFalseText".Equals(key, oic))
                    vm.CustomFalseText = val;
            }
            return vm;
        }

        internal static Dictionary<string, string> Translate(ViewModel vm)
        {
            if (vm == null)
                throw new ArgumentNullException("vm");

            // Output keys are case-insensitive. When neither the drop-down nor the simple-check
            // flag is set, the dictionary comes back empty.
            var result = new Dictionary<string, string>(cmp);
            if (vm.IsDropDownSelected)
            {
                var mode = BooleanEditorMode.DropDown.ToString("G");
                result["boolParameters"] = mode;

                var customText = (vm.CustomTrueText ?? "").Trim();
                // A text equal to the default after trimming is omitted; the comparison is ordinal
                // and case-sensitive. Reading it back then gives null, and the default applies
                // again.
                if (!string.IsNullOrEmpty(customText)
                    && !ViewModel.DefaultTrueText.Equals(customText))
                {
                    result["customTrueText"] = customText;
                }
                customText = (vm.CustomFalseText ?? "").Trim();
                if (!string.IsNullOrEmpty(customText)
                    && !ViewModel.DefaultFalseText.Equals(customText))
                {
                    result["customFalseText"] = customText;
                }
            }
            else if (vm.IsSimpleCheckSelected)
            {
                // Custom texts are not written in either checkbox mode.
                if (vm.IsTristateCheckSelected)
                {
                    var mode = BooleanEditorMode.TristateCheckbox.ToString("G");
                    result["boolParameters"] = mode;
                }
                else
                {
                    var mode = BooleanEditorMode.SimpleCheckbox.ToString("G");
                    result["boolParameters"] = mode;
                }
            }
            return result;
        }
    }
}
