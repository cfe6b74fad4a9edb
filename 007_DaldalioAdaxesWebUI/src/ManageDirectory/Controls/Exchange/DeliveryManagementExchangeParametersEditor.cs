/*
 * Wraps a single DeliveryRestrictionsEditor in the base ContentPanel and exposes it to the
 * presenter through an explicit interface property. The inner editor joins the base Exchange
 * validation group, so its validators run together with the rest of the Exchange editor's.
 * Exchange version restrictions and recipient changes are forwarded to it, each after
 * EnsureChildControls, so forwarding works even before the page lifecycle has created the child.
 */
using System;
using System.Text;
using Resources;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.ManageDirectory.Controls.Exchange;
using Daldalio.Adaxes.Web.UI.Common.Controls;

namespace Daldalio.Adaxes.Web.UI.ManageDirectory.Controls.Exchange
{
	/// <summary>
	/// User control for editing Exchange mailbox delivery management parameters.
	/// </summary>
	public class DeliveryManagementExchangeParametersEditor : ExchangeParametersEditor, DeliveryManagementExchangeParametersEditorPresenter._IDeliveryManagementExchangeParametersEditor
	{
		private const string defaultCssClass = "deliveryManagementEditor";

		#region Controls

		private DeliveryRestrictionsEditor deliveryManagementEditor;
		#endregion

		protected override void CreateChildControls()
		{
			base.CreateChildControls();

			// Created only here; every other member reaches it after EnsureChildControls.
			deliveryManagementEditor = new DeliveryRestrictionsEditor();
			ContentPanel.Controls.Add(deliveryManagementEditor);
			deliveryManagementEditor.ValidationGroup = ExchangeValidationGroup;
			deliveryManagementEditor.TableWidth = 530;
		}

		#region Exchange Version Restrictions Applying

		/// <summary>
		/// Apply restrictions based on Exchange version.
		/// </summary>
		public override void ApplyExchangeVersionRestrictions(Adaxes.Interop.Adsi.Exchange.ADM_EXCHANGE_VERSION exchangeVersion)
		{
			base.ApplyExchangeVersionRestrictions(exchangeVersion);

			EnsureChildControls();
			// The base restrictions are applied first, then the inner editor receives the same
			// version.
			deliveryManagementEditor.ApplyExchangeVersionRestrictions(exchangeVersion);
		}

		#endregion // Exchange Version Restrictions Applying

		#region Child Controls Management

		IDeliveryRestrictionsEditor DeliveryManagementExchangeParametersEditorPresenter._IDeliveryManagementExchangeParametersEditor.DeliveryManagementEditor
		{
			get
			{
				EnsureChildControls();
				return deliveryManagementEditor;
			}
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

		protected override IPresenter CreatePresenter()
		{
			return new DeliveryManagementExchangeParametersEditorPresenter(this);
		}

		protected override void NotifyRecipientChanged()
		{
			base.NotifyRecipientChanged();

			// Without this the field could still be null when the recipient changes before child
			// creation.
			EnsureChildControls();

			deliveryManagementEditor.TargetObject = Recipient.DirectoryObject;
		}
	}
}
