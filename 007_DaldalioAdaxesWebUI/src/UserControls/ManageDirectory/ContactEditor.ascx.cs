using Daldalio.Adaxes.Web.Directory;
using Daldalio.Adaxes.Web.UI.Controls.ManageDirectory;

// ReSharper disable InconsistentNaming
namespace Daldalio.Adaxes.Web.UI.UserControls.ManageDirectory
{
	/// <summary>
	/// Represents a user control for editing properties of contact object in Micrsofot Active Directory Services Interface.
	/// </summary>
	public class ContactEditor : DirectoryObjectEditor
	{
		/// <summary>
		/// Contacts use the person header, as the rename control does.
		/// </summary>
		protected PersonHeader ContactHeader;
		protected DirectoryObjectFormView MV;

		/// <inheritdoc/>
		protected override DirectoryObjectFormView FormView
		{
			get { return this.MV; }
		}

		/// <inheritdoc/>
		protected override DirectoryObjectHeaderBase Header
		{
			get { return this.ContactHeader; }
		}
	}
}
