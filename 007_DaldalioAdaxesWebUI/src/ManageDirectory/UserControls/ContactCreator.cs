/*
 * Creates contact objects: it accepts only the contact object type, titles the page for contact
 * creation and gives the base creator its form view.
 */
using System;
using System.Globalization;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.ManageDirectory.UserControls;
using Daldalio.Adaxes.Web.UI.ManageDirectory.Controls;
using Resources;

namespace Daldalio.Adaxes.Web.UI.ManageDirectory.UserControls
{
	public
	class ContactCreator :

		DirectoryObjectCreator
	{
		/// <summary>
		/// A null or empty type throws through ThrowIfNullOrEmpty. Otherwise the match ignores
		/// case, so "Contact" returns true and "user" returns false.
		/// </summary>
		protected override
		Boolean IsObjectTypeSupported(String objectType)
		{
			Daldalio.Adaxes.Utils.ExceptionHelper.ThrowIfNullOrEmpty(
				objectType, "objectType");

			return StringComparer.OrdinalIgnoreCase.Equals(objectType,
				"contact");
		}

		protected override
		void InitLocalizationResources()
		{
			base.InitLocalizationResources();

			Page.Title = String.Format(CultureInfo.CurrentCulture,
				Strings.TitleTemplate,
				ManageDirectoryStrings.CreateContact);
		}

		protected override
		DirectoryObjectFormView FormView
		{
			get { return MV; }
		}

		protected DirectoryObjectFormView MV;
		protected DirectoryObjectFormViewSection GeneralSection;
		protected DirectoryObjectFormViewSection OrganizationSection;
		protected DirectoryObjectFormViewSection OtherSection;
	}
}
