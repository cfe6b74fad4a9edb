/*
 * Code-behind for the home action that edits Office 365 properties of a chosen directory object.
 * It hands the presenter the object picker, the form view and the title, and routes configuration
 * into the O365 property section. The presenter is created with this instance and drives the view
 * through IModifyO365PropertiesHomeActionControl.
 */
using Daldalio.Adaxes.Web.Home.UserControls;
using Daldalio.Adaxes.Web.UI.Common;
using Daldalio.Adaxes.Web.Configuration.O365;


namespace Daldalio.Adaxes.Web.UI.Home.UserControls
{
	public class ModifyO365PropertiesHomeActionControl : HomeActionControl, IModifyO365PropertiesHomeActionControl
	{
		protected Daldalio.Adaxes.Web.UI.Home.Controls.HomeActionTitleControl TitleCtrl;
		protected Daldalio.Adaxes.Web.UI.Common.Controls.SelectDirectoryObjectControl SOCtrl;
		protected Daldalio.Adaxes.Web.UI.ManageDirectory.Controls.DirectoryObjectFormView FV;
		protected Daldalio.Adaxes.Web.UI.ManageDirectory.Controls.DirectoryObjectO365PropertySection O365Section;

		#region ITargetObjectHomeActionControl Members

		public Daldalio.Adaxes.Web.Common.UserControls.ISelectDirectoryObjectControl SelectTargetObjectControl
		{
			get { return SOCtrl; }
		}

		#endregion ITargetObjectHomeActionControl Members


		#region IModifyO365PropertiesHomeActionControl Members

		public Daldalio.Adaxes.Web.ManageDirectory.Controls.IDirectoryObjectFormView FormView
		{
			get { return FV; }
		}

		/// <summary>
		/// Forwards the configuration element unchanged to the O365 section, so the presenter can
		/// configure that section without holding a reference to it.
		/// </summary>
		public void ConfigureO365Control(O365PropertiesElement configurationElement)
		{
			O365Section.ConfigureO365Control(configurationElement);
		}


		protected override Daldalio.Adaxes.Web.Common.IPresenter CreatePresenter()
		{
			return new ModifyO365PropertiesHomeActionControlPresenter(this);
		}

		#endregion IModifyO365PropertiesHomeActionControl Members


		#region HomeActionControl Members

		protected override Daldalio.Adaxes.Web.Home.Controls.IHomeActionTitleControl TitleControl
		{
			get { return TitleCtrl; }
		}

		#endregion HomeActionControl Members
	}
}
