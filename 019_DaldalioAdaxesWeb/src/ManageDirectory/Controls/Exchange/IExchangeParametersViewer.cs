using System;
using System.Web.UI.WebControls;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.Common.UserControls;
using Daldalio.Adaxes.Web.Configuration.Exchange;
using Daldalio.Adaxes.Web.ManageDirectory.UserControls;

namespace Daldalio.Adaxes.Web.ManageDirectory.Controls.Exchange
{
	/// <summary>
	/// Provides the web form for Exchange parameters viewing and editing.
	/// It is either a <c>ExchangeMailParametersViewer</c> or 
	/// <c>ExchangePublicFolderParametersViewer</c>.
	/// </summary>
	public interface IExchangeParametersViewer : IView2
	{
		/// <summary>
		/// Occurs when the "Edit" link is clicked.
		/// </summary>
		event EventHandler EditLinkClicked;

		/// <summary>
		/// Gets or sets the information about the object to which exchange mail parameters correspond.
		/// </summary>
		BoundDirectoryObjectInfo TargetObject { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether the "Edit" link is visible.
		/// </summary>
		bool EditLinkVisible { get; set; }

		/// <summary>
		/// Returns the object which controls which parameters are displayed and in what order
		/// </summary>
		ExchangePropertiesElement ConfigurationElement { get; set; }

		/// <summary>
		/// Displays the exchange mail parameters.
		/// </summary>
		/// <param name="parameters">An exchange mail parameters object.</param>
		void DisplayParameters(IAdmExchangeMailParameters parameters);

		/// <summary>
		/// Indicates if the Exchange Parameter Viewer is in print view - thus will hide the
		/// Edit Link etc.
		/// </summary>
		bool PrintView { get; set; }
	}
}
