/*
 * Read-only view of delivery management settings: a DeliveryRestrictionsViewer followed by an edit
 * button. LoadParameters passes the mail parameters to the presenter, which reaches the inner
 * viewer through the explicit interface property. That property calls EnsureChildControls, so the
 * presenter never gets an unset field.
 */
using System;
using System.Text;
using System.Web.UI;
using Resources;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.ManageDirectory.Controls.Exchange;
using Daldalio.Adaxes.Web.UI.Common.Controls;

namespace Daldalio.Adaxes.Web.UI.ManageDirectory.Controls.Exchange
{
    /// <summary>
	/// User control for viewing Exchange mailbox delivery management parameters.
	/// </summary>
	public class DeliveryManagementExchangeParametersViewer : ExchangeParametersViewer, DeliveryManagementExchangeParametersViewerPresenter._IDeliveryManagementExchangeParametersViewer
	{
		private const string defaultCssClass = "deliveryManagementViewer";

		#region Controls

		private DeliveryRestrictionsViewer deliveryRestrictions;
		#endregion

		#region Child Controls Management

		IDeliveryRestrictionsViewer DeliveryManagementExchangeParametersViewerPresenter._IDeliveryManagementExchangeParametersViewer.DeliveryRestrictions
		{
			get
			{
				EnsureChildControls();
				return deliveryRestrictions;
			}
		}

		protected override IPresenter CreatePresenter()
		{
			return new DeliveryManagementExchangeParametersViewerPresenter(this);
		}

		/// <summary>
		/// The cast relies on Presenter being the object built by CreatePresenter.
		/// </summary>
		protected override void LoadParameters(Interop.Adsi.Exchange.IAdmExchangeMailParameters parameters)
		{
			((DeliveryManagementExchangeParametersViewerPresenter)Presenter).LoadParameters(parameters);
		}

		protected override void CreateChildControls()
		{
			base.CreateChildControls();

			deliveryRestrictions = new DeliveryRestrictionsViewer(); 
			// It is added straight to Controls, before AddEditButton, so the restrictions appear
			// ahead of the edit button.
			Controls.Add(deliveryRestrictions);
			AddEditButton();
		}

		protected override void BuildCssClass(StringBuilder cssClassBuilder)
		{
			if (cssClassBuilder == null)
			{
				throw new ArgumentNullException("cssClassBuilder");
			}

			base.BuildCssClass(cssClassBuilder);
			Web.Utils.HtmlUtils.AddCssClass(cssClassBuilder, defaultCssClass);
		}
		#endregion
	}
}
