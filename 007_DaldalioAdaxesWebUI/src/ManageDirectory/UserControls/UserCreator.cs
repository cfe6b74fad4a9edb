/*
 * Supplies a DirectoryObjectCreator with its title control and form view, creates a
 * UserCreatorPresenter for itself, and exposes the create-mailbox checkbox through IUserCreator.
 * That checkbox belongs to a ShowCreateMailboxFormPropertyEditor found inside the form view's
 * property sections. A private property searches for that editor once and caches it. Both public
 * checkbox properties go through it, reading false and ignoring writes when no such editor exists.
 */
namespace Daldalio.Adaxes.Web.UI.ManageDirectory.UserControls
{
	using System.Web;
	using System.Web.Security;
	using System.Web.UI;
	using System.Web.UI.HtmlControls;
	using System.Web.UI.WebControls;
	using System.Web.UI.WebControls.WebParts;
	using Daldalio.Adaxes.Web.Common.Pages;
	using Daldalio.Adaxes.Web.ManageDirectory.UserControls;
	using Daldalio.Adaxes.Web.UI.ManageDirectory.Controls;
	using Daldalio.Adaxes.Web.UI.Common.MasterPages;
	using Daldalio.Adaxes.Web.Configuration;
	using Daldalio.Adaxes.Web.Common;
	using Daldalio.Adaxes.Interop.Adsi.Cache;
	using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
	using Daldalio.Adaxes.Interop.Adsi;
	using Daldalio.Adaxes.Web.UI.Common.Controls;

	public class UserCreator : DirectoryObjectCreator, IUserCreator
	{
		/// <summary>
		/// Cached result of the editor search; it is null when no properties section holds such an
		/// editor.
		/// </summary>
		private Daldalio.Adaxes.Web.UI.ManageDirectory.Controls.ShowCreateMailboxFormPropertyEditor showCreateMailboxFormPropertyEditor;
		/// <summary>
		/// Set before the search starts, so the search runs at most once per instance, even when it
		/// finds nothing.
		/// </summary>
		private bool showCreateMailboxFormPropertyEditorSearchPerformed;

		protected System.Web.UI.HtmlControls.HtmlGenericControl TitleCtrl;
		protected Daldalio.Adaxes.Web.UI.ManageDirectory.Controls.DirectoryObjectFormView MV;

		public bool IsCreateMailboxCheckBoxEnabled
		{
			get
			{
				if (ShowCreateMailboxFormPropertyEditor == null)
				{
					return false;
				}

				return ShowCreateMailboxFormPropertyEditor.ShowCreateMailboxCheckbox.Enabled;
			}
			set
			{
				if (ShowCreateMailboxFormPropertyEditor == null)
				{
					return;
				}

				ShowCreateMailboxFormPropertyEditor.ShowCreateMailboxCheckbox.Enabled = value;
			}
		}

		public bool IsCreateMailboxCheckBoxChecked
		{
			get
			{
				if (ShowCreateMailboxFormPropertyEditor == null)
				{
					return false;
				}

				return ShowCreateMailboxFormPropertyEditor.ShowCreateMailboxCheckbox.Checked;
			}
			set
			{
				if (ShowCreateMailboxFormPropertyEditor == null)
				{
					return;
				}

				ShowCreateMailboxFormPropertyEditor.ShowCreateMailboxCheckbox.Checked = value;
			}
		}

		protected override DirectoryObjectFormView FormView
		{
			get { return MV; }
		}

		protected override HtmlGenericControl TitleControl
		{
			get { return TitleCtrl; }
		}

		protected override Daldalio.Adaxes.Web.Common.IPresenter CreatePresenter()
		{
			return new UserCreatorPresenter( this );
		}

		private Daldalio.Adaxes.Web.UI.ManageDirectory.Controls.ShowCreateMailboxFormPropertyEditor ShowCreateMailboxFormPropertyEditor
		{
			get
			{
				// The first matching editor wins, walking sections in GetAllSections order and
				// editors in each properties section's order; sections of any other type are
				// skipped.
				if (!showCreateMailboxFormPropertyEditorSearchPerformed)
				{
					showCreateMailboxFormPropertyEditorSearchPerformed = true;

					foreach (var section in FormView.GetAllSections())
					{
						var propertiesSection = section as DirectoryObjectFormViewPropertiesSection;
						if (propertiesSection != null)
						{
							foreach (var editor in propertiesSection.Editors)
							{
								// The field is overwritten for each editor tried, so a search with
								// no match leaves it null from the last failed cast.
								showCreateMailboxFormPropertyEditor = editor as ShowCreateMailboxFormPropertyEditor;
								if (showCreateMailboxFormPropertyEditor != null)
								{
									return showCreateMailboxFormPropertyEditor;
								}
							}
						}
					}
				}

				// Reached on later calls and after a search with no match; sections added to
				// FormView after the first call are not searched.
				return showCreateMailboxFormPropertyEditor;
			}
		}
	}
}
