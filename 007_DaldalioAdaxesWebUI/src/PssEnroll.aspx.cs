/*
 * Password self-service enrollment page. It is always enabled and adds its stylesheet after the
 * base ones. At localization time it sets the browser title by filling the shared title template
 * with the enrollment page title, and it names the navigation panel.
 */
using Daldalio.Adaxes.Web.UI.Common.Pages;
using Daldalio.Adaxes.Web.UI.Common.UserControls;
using Daldalio.Adaxes.Web.UI.PasswordSelfService.UserControls;

namespace Daldalio.Adaxes.Web.UI {
    public class PssEnroll :PageBase {
        protected SimpleNavigationPanel NavPanel;
        protected EnrollFormView EFView;


        #region Properties

        protected override bool IsPageComponentEnabled {
            get {
                // Returns true unconditionally, unlike pages that read a component setting from
                // configuration.
                return true;
            }
        }

        #endregion Properties


        #region Functions

        protected override void BuildRequiredCssFilesCollection(System.Collections.Generic.ICollection<string> files) {
            if (files == null) {
                throw new System.ArgumentNullException("files");
            }

            base.BuildRequiredCssFilesCollection(files);

            files.Add("PssEnrollPage.css");
        }

        protected override void InitLocalizationResources() {
            base.InitLocalizationResources();

            Title = string.Format(System.Globalization.CultureInfo.CurrentCulture, global::Resources.Strings.TitleTemplate,
                global::Resources.PasswordSelfServiceStrings.EnrollPageTitle);

            NavPanel.Name = global::Resources.PasswordSelfServiceStrings.PasswordSelfService;
        }

        /// <summary>
        /// Narrows Master to the Skeleton master page type; a page using another master would throw
        /// InvalidCastException on access.
        /// </summary>
        public new Common.MasterPages.Skeleton Master {
            get { return (Common.MasterPages.Skeleton) base.Master; }
        }

        #endregion Functions
    }
}
