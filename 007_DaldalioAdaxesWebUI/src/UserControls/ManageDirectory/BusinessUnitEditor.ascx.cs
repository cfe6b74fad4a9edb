using Daldalio.Adaxes.Web.Directory;
using Daldalio.Adaxes.Web.UI.Controls.ManageDirectory;

namespace Daldalio.Adaxes.Web.UI.UserControls.ManageDirectory
{
	/// <summary>
	/// Represents a user control for editing properties of business unit object in Micrsofot Active Directory Services Interface.
	/// </summary>
	public class BusinessUnitEditor : DirectoryObjectEditor
	{
		/// <summary>
		/// Field names must match the control IDs in the markup.
		/// </summary>
		protected SimpleDirectoryObjectHeader BusinessUnitHeader;
		protected DirectoryObjectFormView MainView;

		/// <inheritdoc/>
		protected override DirectoryObjectFormView FormView
		{
			// These properties map the base editor's abstract members onto this control's markup.
			get { return this.MainView; }
		}

		/// <inheritdoc/>
		protected override DirectoryObjectHeaderBase Header
		{
			get { return this.BusinessUnitHeader; }
		}
	}
}
