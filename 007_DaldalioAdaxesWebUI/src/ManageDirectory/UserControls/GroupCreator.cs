/*
 * Hosts a DirectoryObjectFormView for creating groups. The base DirectoryObjectCreator reaches the
 * form through the FormView override. This class sets the page title during localization and
 * accepts only the object type "group".
 */
using System;
using System.Globalization;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.UI.ManageDirectory.Controls;

namespace Daldalio.Adaxes.Web.UI.ManageDirectory.UserControls
{
    /// <summary>
    /// Host for <see cref="DirectoryObjectFormView"/> for group creation;
    /// </summary>
    public class GroupCreator : DirectoryObjectCreator
    {
        protected DirectoryObjectFormView MV;
        protected DirectoryObjectFormViewSection GeneralSection;
        protected DirectoryObjectFormViewSection OtherSection;

        protected override DirectoryObjectFormView FormView
        {
            get { return MV; }
        }

        protected override void InitLocalizationResources()
        {
            base.InitLocalizationResources();

            // The localized CreateGroup text is inserted into the shared TitleTemplate, using the
            // current culture.
            this.Page.Title = string.Format(CultureInfo.CurrentCulture,
                global::Resources.Strings.TitleTemplate, global::Resources.ManageDirectoryStrings.CreateGroup);
        }

        protected override bool IsObjectTypeSupported(string objectType)
        {
            // The type is first checked with ExceptionHelper.ThrowIfNullOrEmpty. The match ignores
            // case, so "Group" and "GROUP" are both accepted.
            ExceptionHelper.ThrowIfNullOrEmpty(objectType, "objectType");
            return StringComparer.OrdinalIgnoreCase.Equals(objectType, "group");
        }
    }
}
