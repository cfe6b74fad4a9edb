/*
 * Hosts the alphabetical search control as a page in the search section. It selects the Search
 * menu item and is enabled by the search component setting. It also adds the search page style
 * sheet and sets a localized title.
 */
using System;
using System.Globalization;
using Daldalio.Adaxes.Web.Configuration;
using Daldalio.Adaxes.Web.UI.Common;
using Daldalio.Adaxes.Web.UI.Common.MasterPages;
using Daldalio.Adaxes.Web.UI.Common.Controls;
using Daldalio.Adaxes.Web.UI.Common.Pages;

namespace Daldalio.Adaxes.Web.UI
{
    public class SearchAlphabetical : PageBase
    {
        protected Search.UserControls.AlphabeticalSearchControl SCtrl;

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Runs after the base load and relies on the Skeleton master page.
            Master.SelectedMainMenuItem = MainMenuItemType.Search;
        }

        protected override bool IsPageComponentEnabled
        {
            get { return WebInterfaceSection.ReadOnlyInstance.SearchComponent.Enabled; }
        }

        protected override void BuildRequiredCssFilesCollection(System.Collections.Generic.ICollection<string> files)
        {
            if (files == null)
            {
                throw new ArgumentNullException("files");
            }
            // Base files are added first, then SearchPage.css.
            base.BuildRequiredCssFilesCollection(files);
            files.Add("SearchPage.css");
        }

        protected override void InitLocalizationResources()
        {
            base.InitLocalizationResources();
            // Fills the page title template with the alphabetical search name.
            Title = string.Format(CultureInfo.CurrentCulture, global::Resources.Strings.TitleTemplate, global::Resources.Strings.AlphabeticalSearch);
        }

        public new Skeleton Master
        {
            // Casts the master page to Skeleton; a page whose master is of another type throws
            // InvalidCastException here.
            get { return (Skeleton)base.Master; }
        }
    }
}
