/*
 * Holds whether the default view is overridden and, only in that case, the view to use instead.
 * The constructor enforces that pairing.
 */
using System;
using Daldalio.Adaxes.Web.Common.Configuration.Sections;

namespace Daldalio.Adaxes.Web.Common.Configuration.Actions.Parts {

    [Serializable]
    public class ViewCustomization {

        private readonly bool overrideDefaults;
        public bool OverrideDefaults {
            get {
                return this.overrideDefaults;
            }
        }

        private DirectoryObjectView customizedView;
        public DirectoryObjectView CustomizedView {
            get {
                return this.customizedView;
            }
        }

        public ViewCustomization(bool overrideDefaults, DirectoryObjectView customizedView) {

            this.overrideDefaults = overrideDefaults;
            // A view is required only when overriding. With overrideDefaults false the argument is
            // ignored, so ViewCustomization(false, someView) still leaves CustomizedView null.
            if (overrideDefaults) {
                if (customizedView == null) {
                    throw new ArgumentNullException("customizedView");
                }

                this.customizedView = customizedView;
            }
        }
    }
}
