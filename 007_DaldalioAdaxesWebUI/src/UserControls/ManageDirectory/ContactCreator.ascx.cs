using System;
using System.Globalization;
using System.Web.UI;
using System.Web.UI.WebControls;
using Resources;
using Daldalio.Adaxes.Web.UI.Controls.ManageDirectory;
using Daldalio.Adaxes.Web.UI.Core;

// ReSharper disable InconsistentNaming
namespace Daldalio.Adaxes.Web.UI.UserControls.ManageDirectory
{
	/// <summary>
	/// Represents a user control for creating a contact object in Micrsofot Active Directory Services Interface.
	/// </summary>
	public class ContactCreator : DirectoryObjectCreator
	{
		protected DirectoryObjectFormView MV;

		/// <inheritdoc/>
		protected override DirectoryObjectFormView FormView
		{
			get { return this.MV; }
		}

		/// <inheritdoc />
		protected override bool IsObjectTypeSupported(string objectType)
		{
			Daldalio.Adaxes.Utils.ExceptionHelper.ThrowIfNullOrEmpty(objectType, "objectType");
			// Only "contact" is accepted, compared without regard to case.
			return StringComparer.OrdinalIgnoreCase.Equals(objectType, "contact");
		}
		
		/// <inheritdoc />
		protected override void InitLocalizationResources()
		{
			base.InitLocalizationResources();
			
			// The title is formatted from a localized template.
			Page.Title = string.Format(
				CultureInfo.CurrentCulture,
				Strings.TitleTemplate, 
				ManageDirectoryStrings.CreateContact);
		}
	}
}
