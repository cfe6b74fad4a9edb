/*
 * Tells the rename page which user control to host. There is a fixed default path, and otherwise
 * the rename control configured for the object's type. If that control is not configured, an
 * InvalidOperationException is raised with a localized message that names the type.
 */
using System;
using System.Globalization;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Configuration.ManageDirectory;
using Daldalio.Adaxes.Web.Resources;

namespace Daldalio.Adaxes.Web.ManageDirectory.Pages
{
    public class RenameObjectPagePresenter : EditObjectPagePresenter
    {
        public RenameObjectPagePresenter(IDirectoryObjectControlPage view)
            : base(view)
        {
        }

        protected override string MainControlDefaultPath
        {
            get { return "~/ManageDirectory/UserControls/PlainRenameControl.ascx"; }
        }

        protected override DirectoryObjectControlElement GetMainControlConfigurationElement(
            DirectoryObjectTypeElement typeElement)
        {
            if (typeElement == null)
            {
                throw new ArgumentNullException("typeElement");
            }

            // A configuration element property can return a default object even when the element
            // is absent from the file, so IsPresent is checked as well as null.
            if (typeElement.ObjectRenameControl == null || !typeElement.ObjectRenameControl.ElementInformation.IsPresent)
            {
                string message = string.Format(CultureInfo.CurrentCulture,
                    Strings.NotRenameControlForObjectTypeTemplate, typeElement.Name);

                throw new InvalidOperationException(message);
            }

            return typeElement.ObjectRenameControl;
        }
    }
}
