/*
 * Code-behind for a directory page that hosts an advanced-settings control for a user object. The
 * constructor hands the page to a presenter, which works with the page through the
 * IAdvancedUserSettingsPage interface, and MainControl exposes the hosted control to it. The page
 * turns its component off when the configuration marks the editUserAdvancedParameters operation
 * disabled, titles itself after the current object's name, and adds one stylesheet to the base
 * set.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.Common.Pages;
using Daldalio.Adaxes.Web.Configuration;
using Daldalio.Adaxes.Web.ManageDirectory.Pages;
using Daldalio.Adaxes.Web.ManageDirectory.UserControls;
using Daldalio.Adaxes.Web.UI.Common.MasterPages;
using Daldalio.Adaxes.Web.UI.ManageDirectory.Pages;
using Daldalio.Adaxes.Web.UI.ManageDirectory.UserControls;
using Daldalio.Adaxes.Web.UI.ManageDirectory.Controls;
using Daldalio.Adaxes.Web.UI.Common.Controls;

using System.Xml.XPath;
using System.Xml.Serialization;
using ComponentArt.Web.UI;
using Daldalio.Adaxes.Web.Utils;

namespace Daldalio.Adaxes.Web.UI
{
    public class AdvancedUserSettings :
        Web.UI.ManageDirectory.Pages.DirectoryObjectPage, Web.ManageDirectory.Pages.IAdvancedUserSettingsPage
    {
        private Web.ManageDirectory.Pages.AdvancedUserSettingsPagePresenter presenter;

        protected BrowseDirectoryNavigationPanel NavPanel;

        protected AdvancedUserSettingsControl MainCtrl;

        public AdvancedUserSettings()
        {
            // MainCtrl is not yet assigned by the page framework when this runs, so MainControl
            // returns null until the page's controls exist.
            this.presenter = new Web.ManageDirectory.Pages.AdvancedUserSettingsPagePresenter(this);
        }

        public IAdvancedUserSettingsControl MainControl
        {
            get { return this.MainCtrl; }
        }

        protected override bool IsPageComponentEnabled
        {
            get
            {
                // Checks the shared read-only configuration; a disabled operation makes this
                // false.
                return ! ConfigurationHelper.IsOperationDisabled(
                    "editUserAdvancedParameters", WebInterfaceSection.ReadOnlyInstance);
            }
        }

        protected override void InitLocalizationResources()
        {
            base.InitLocalizationResources();

            // The object name is extracted from the current object's directory path, so
            // CurrentObjectInfo must already be set when localization resources are initialized.
            Page.Title = string.Format(
                CultureInfo.CurrentCulture,
                global::Resources.Strings.TitleTemplate, 
                AdsiHelper.ExtractObjectName(this.CurrentObjectInfo.Path));
        }

        protected override void BuildRequiredCssFilesCollection(ICollection<string> files)
        {
            if (files == null)
            {
                throw new ArgumentNullException("files");
            }

            // Base stylesheets go in first, so this page's stylesheet is appended after them.
            base.BuildRequiredCssFilesCollection(files);
            files.Add("ManageDirectoryPages.css");
        }

        protected Web.ManageDirectory.Pages.AdvancedUserSettingsPagePresenter Presenter
        {
            get { return this.presenter; }
        }

        public new Skeleton Master
        {
            get
            {
                // Direct cast: throws InvalidCastException if the page's master is not a Skeleton.
                return (Skeleton) base.Master;
            }
        }
    }
}
