/*
 * Creates organizational units. It gives its MV form view to the DirectoryObjectCreator base,
 * accepts only the organizationalUnit class, and titles the page with the create-OU text.
 */
namespace Daldalio.Adaxes.Web.UI.UserControls.ManageDirectory
{
    using System;
    using System.Globalization;
    using Daldalio.Adaxes.Web.UI.Controls.ManageDirectory;
    using Daldalio.Adaxes.Utils;
    using Resources;

    public class OrganizationalUnitCreator : DirectoryObjectCreator
    {
        protected DirectoryObjectFormView MV;

        protected override DirectoryObjectFormView FormView
        {
            get { return MV; }
        }

        protected override bool IsObjectTypeSupported(string objectType)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(objectType, "objectType");

            // A null or empty type throws first. The comparison is ordinal and ignores case, so
            // "OrganizationalUnit" also matches.
            return
                StringComparer.OrdinalIgnoreCase.Equals(objectType, "organizationalUnit");
        }

        protected override void InitLocalizationResources()
        {
            base.InitLocalizationResources();

            Page.Title = String.Format(
                CultureInfo.CurrentCulture, Strings.TitleTemplate,
                ManageDirectoryStrings.CreateOU);
        }
    }
}
