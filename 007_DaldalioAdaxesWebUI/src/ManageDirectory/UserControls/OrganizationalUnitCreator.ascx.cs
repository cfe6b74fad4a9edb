/*
 * Supplies the creation form for organizational units. The base DirectoryObjectCreator gets the MV
 * form view through FormView, and only the organizationalUnit object type is accepted. The page
 * title is set after the base localization setup runs. The three section fields are not referenced
 * in this class.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.ManageDirectory.UserControls;
using Daldalio.Adaxes.Web.Common;

namespace Daldalio.Adaxes.Web.UI.ManageDirectory.UserControls
{	
	public class OrganizationalUnitCreator : DirectoryObjectCreator
	{
        protected Daldalio.Adaxes.Web.UI.ManageDirectory.Controls.DirectoryObjectFormView MV;
        protected Daldalio.Adaxes.Web.UI.ManageDirectory.Controls.DirectoryObjectFormViewSection GeneralSection;
        protected Daldalio.Adaxes.Web.UI.ManageDirectory.Controls.DirectoryObjectFormViewSection AddressSection;
        protected Daldalio.Adaxes.Web.UI.ManageDirectory.Controls.DirectoryObjectFormViewSection OtherSection;
		
        /// <summary>
        /// Gets the Creator's FormView control.
        /// </summary>
        protected override Controls.DirectoryObjectFormView FormView
        {
            // Exposes the MV field as the form view for the base creator.
            get { return this.MV; }
        }

        /// <summary>
        /// Checks whither this creator supports specified object type.
        /// </summary>
        /// <param name="objectType"></param>
        /// <returns>True if object type is supported, else False.</returns>
        protected override bool IsObjectTypeSupported(string objectType)
        {
            // A null or empty type throws before any comparison is made, so callers must pass a
            // real class name.
            ExceptionHelper.ThrowIfNullOrEmpty(objectType, "objectType");
            // The match is ordinal and ignores case, so "OrganizationalUnit" and
            // "ORGANIZATIONALUNIT" both return true. Any other class name, such as "container",
            // returns false.
            return StringComparer.OrdinalIgnoreCase.Equals(objectType, "organizationalUnit");
        }

        /// <summary>
        /// Initializes localization resources as strings.
        /// </summary>
        protected override void InitLocalizationResources()
        {
            // The base setup runs first, so the title set below is the one left on the page even
            // if the base set one.
            base.InitLocalizationResources();
            // TitleTemplate is formatted with the current culture, and the CreateOU string is
            // passed as its first format argument.
            Page.Title = String.Format(
                System.Globalization.CultureInfo.CurrentCulture,
                global::Resources.Strings.TitleTemplate,
                global::Resources.ManageDirectoryStrings.CreateOU);
        }
	}
}
