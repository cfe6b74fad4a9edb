/*
 * Create form for containers. It hands its MainView form to the DirectoryObjectCreator base,
 * accepts only the container object type and sets the browser title from a resource template.
 */
namespace Daldalio.Adaxes.Web.UI.UserControls.ManageDirectory
{
    using System;
    using System.Globalization;

    using Daldalio.Adaxes.Web.UI.Controls.ManageDirectory;

    public class ContainerCreator : DirectoryObjectCreator
    {
        protected DirectoryObjectFormView MainView;

        #region Protected Properties (1)

        protected override DirectoryObjectFormView FormView
        {
            get
            {
                return this.MainView;
            }
        }

        #endregion

        #region Protected Methods (2)

        /// <summary>
        /// A null type throws ArgumentNullException. The match ignores case, so "Container" or
        /// "CONTAINER" return true, while an empty string returns false.
        /// </summary>
        protected override bool IsObjectTypeSupported(string objectType)
        {
            if (objectType == null)
            {
                throw new ArgumentNullException("objectType");
            }

            return StringComparer.OrdinalIgnoreCase.Equals(objectType, "container");
        }

        protected override void InitLocalizationResources()
        {
            base.InitLocalizationResources();

            // TitleTemplate is formatted with the CreateContainer text as its single argument,
            // after the base has loaded its own resources.
            this.Page.Title = string.Format(
                CultureInfo.CurrentCulture,
                Resources.Strings.TitleTemplate,
                Resources.ManageDirectoryStrings.CreateContainer);
        }

        #endregion
    }
}
