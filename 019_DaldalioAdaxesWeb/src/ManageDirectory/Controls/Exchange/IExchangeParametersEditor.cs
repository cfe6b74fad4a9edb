using System;
using System.Linq;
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
	/// It is either a <c>ExchangeMailParametersEditor</c> or 
	/// <c>ExchangePublicFolderParametersEditor</c>.
	/// </summary>
	public interface IExchangeParametersEditor : IView2
	{
		/// <summary>
		/// Gets or sets a title, which is displayed in the parameters panel header.
		/// The title in the 'view mode' (<c>ExchangeParametersViewer</c>) automatically
		/// is loaded from the user interface. In the 'edit mode'
		/// (<c>ExchangeParametersEditor</c>) you need to assign the title.
		/// </summary>
		string Title { get; set; }

		/// <summary>
		/// Gets or sets a recipient reference object, which provides information about
		/// the object, to which mail parameters correspond.
		/// </summary>
		ExchangeRecipient Recipient { get; set; }

		/// <summary>
		/// Apply Exchange Version restrictions of user controls
		/// </summary>
		/// <param name="exchangeVersion">Exchange version restrictions</param>
		void ApplyExchangeVersionRestrictions(ADM_EXCHANGE_VERSION exchangeVersion);

		/// <summary>
		/// Returns the object which specifies the behaviour of Exchange recipient parameter control
		/// </summary>
		ExchangePropertiesElement ConfigurationElement { get; set; }

		/// <summary>
		/// Loads the editor parameters from an <c>IAdmExchangeMailParameters</c> object.
		/// </summary>
		/// <param name="parameters">A Exchange parameters object. Generally it is one of
		/// the <c>IAdmExchangeMailParameters</c>.</param>
		void LoadFromParameters(IAdmExchangeMailParameters parameters);

		/// <summary>
		/// Saves the exchange parameters to an <c>IAdmExchangeMailParameters</c> object.
		/// </summary>
		/// <param name="parameters">A Exchange parameters object. Generally it is one of
		/// the <c>IAdmExchangeMailParameters</c></param>
		void SaveToParameters(IAdmExchangeMailParameters parameters);
	}
}
