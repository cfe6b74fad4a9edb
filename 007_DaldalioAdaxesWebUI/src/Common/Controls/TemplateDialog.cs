#region Usings

using System.Web.UI;
using System.Web.UI.WebControls;
using Daldalio.Adaxes.Web.Utils;
using Daldalio.Adaxes.Web.Script;
using Resources;

#endregion

namespace Daldalio.Adaxes.Web.UI.Common.Controls
{
	/// <summary>
	/// A dialog based on a Template.
	/// </summary>
	[ParseChildren(true)]
	[PersistChildren(false)]
	public class TemplateDialog: Dialog
	{
		private ITemplate contentTemplate;

		protected override void PopulateContentPanel()
		{
			if (this.contentTemplate != null)
			{
				// A dialog with no template is left with an empty content panel.
				this.contentTemplate.InstantiateIn(this.ContentPanel);
			}
		}

		/// <summary>
		/// The template to use to populate the dialog contents.
		/// </summary>
		[PersistenceMode(PersistenceMode.InnerProperty)]
		public ITemplate ContentTemplate
		{
			get { return this.contentTemplate; }
			set { this.contentTemplate = value; }
		}
	}
}
