/*
 * Holds an override flag and, only when that flag is true, a required DirectoryObjectView;
 * FormCustomization builds on it.
 */
using System;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Sections;
using JetBrains.Annotations;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Actions.Parts
{
    public class ViewCustomization
    {
        private readonly bool overrideDefaults;

        private DirectoryObjectView customizedView;

        public ViewCustomization(bool overrideDefaults, [CanBeNull]DirectoryObjectView customizedView)
        {
            this.overrideDefaults = overrideDefaults;

            // With overrideDefaults false the view argument is ignored even if non-null, so
            // CustomizedView returns null. With true, a null view throws.
            if (overrideDefaults)
            {
                if (customizedView == null)
                    throw new ArgumentNullException("customizedView");

                this.customizedView = customizedView;
            }
        }

        public bool OverrideDefaults => overrideDefaults;

        public DirectoryObjectView CustomizedView => customizedView;
    }
}
