/*
 * Create form for groups. It gives its MV form view to the DirectoryObjectCreator base, titles the
 * page with the create-group text and accepts only the group object type.
 */
namespace Daldalio.Adaxes.Web.UI.UserControls.ManageDirectory
{
    using System;
    using System.Globalization;

    using Daldalio.Adaxes.Utils;
    using Daldalio.Adaxes.Web.UI.Controls.ManageDirectory;

    public class GroupCreator : DirectoryObjectCreator
    {
        protected DirectoryObjectFormView MV;

        #region Protected Properties (1)

        protected override DirectoryObjectFormView FormView
        {
            get
            {
                return this.MV;
            }
        }

        #endregion

        #region Protected Methods (2)

        protected override void InitLocalizationResources()
        {
            base.InitLocalizationResources();

            this.Page.Title = string.Format(
                CultureInfo.CurrentCulture,
                Resources.Strings.TitleTemplate,
                Resources.ManageDirectoryStrings.CreateGroup);
        }

        /// <summary>
        /// A null or empty type throws through ExceptionHelper, where the container creator throws
        /// only on null. The match ignores case, so "Group" or "GROUP" return true.
        /// </summary>
        protected override bool IsObjectTypeSupported(string objectType)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(objectType, "objectType");

            return StringComparer.OrdinalIgnoreCase.Equals(objectType, "group");
        }

        #endregion
    }
}
