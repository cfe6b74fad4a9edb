/*
 * Renders the E-mail Addresses tab as the passive view of
 * EmailAddressesExchangeParametersViewerPresenter. LoadParameters is handed straight to the
 * presenter, which fills and shows the address list and the auto-update row through the two
 * explicit interface properties. CreateChildControls adds both parts hidden, then the edit button,
 * and only then lets the base class add its controls. The nested EmailAddressViewer builds one
 * panel per address group, holding a title label and one bold or plain label per address.
 */
using System;
using System.Text;
using System.Web.UI;

using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.ManageDirectory.Controls.Exchange;
using Daldalio.Adaxes.Web.UI.Common.Controls;

namespace Daldalio.Adaxes.Web.UI.ManageDirectory.Controls.Exchange
{
	/// <summary>
	/// Implements the E-mail Addresses tab of the Exchange Parameters viewer: the recipient's
	/// addresses grouped by prefix (primary addresses marked) and the "auto update addresses"
	/// row, both shown by the presenter as configured.
	/// </summary>
	public class EmailAddressesExchangeParametersViewer
		: ExchangeParametersViewer, EmailAddressesExchangeParametersViewerPresenter._IEmailAddressesExchangeParametersViewer
	{
		/// <summary>
		/// Appended after the classes the base class adds.
		/// </summary>
		private const string DefaultCssClass = "emailAddrViewer";

		private EmailAddressViewer emailAddressViewer;
		private ExchangeStringPropertyRow autoUpdateAddressesRow;

		#region EmailAddressesExchangeParametersViewerPresenter._IEmailAddressesExchangeParametersViewer Implementation

		/// <summary>
		/// Reachable only through the presenter's view interface; EnsureChildControls makes sure
		/// the presenter never gets a null viewer.
		/// </summary>
		EmailAddressesExchangeParametersViewerPresenter._IEmailAddressViewer EmailAddressesExchangeParametersViewerPresenter._IEmailAddressesExchangeParametersViewer.EmailAddressViewer
		{
			get
			{
				EnsureChildControls();
				return emailAddressViewer;
			}
		}

		IExchangeStringPropertyRow EmailAddressesExchangeParametersViewerPresenter._IEmailAddressesExchangeParametersViewer.AutoUpdateAddressesRow
		{
			get
			{
				EnsureChildControls();
				return autoUpdateAddressesRow;
			}
		}

		#endregion

		#region ExchangeParametersViewer overrides

		/// <summary>
		/// The cast relies on Presenter being the instance that CreatePresenter returns.
		/// </summary>
		protected override void LoadParameters(IAdmExchangeMailParameters parameters)
		{
			((EmailAddressesExchangeParametersViewerPresenter)Presenter).LoadParameters(parameters);
		}

		protected override Daldalio.Adaxes.Web.Common.IPresenter CreatePresenter()
		{
			// The presenter receives this view so it can reach the two interface properties.
			return new EmailAddressesExchangeParametersViewerPresenter(this);
		}

		protected override void CreateChildControls()
		{
			// Both parts stay hidden until the presenter shows the ones enabled in configuration.
			emailAddressViewer = new EmailAddressViewer();
			Controls.Add(emailAddressViewer);
			emailAddressViewer.Visible = false;

			autoUpdateAddressesRow = new ExchangeStringPropertyRow(
				global::Resources.ManageDirectoryStrings.AutoUpdateAddresses);
			ExchangePropertiesTable table = new ExchangePropertiesTable();
			Controls.Add(table);
			// The row is hidden only after it is added; the table itself stays visible.
			table.AddRow(autoUpdateAddressesRow, false);
			autoUpdateAddressesRow.Visible = false;

			// The edit button is added after the table and before whatever the base class adds.
			AddEditButton();
			base.CreateChildControls();
		}

		protected override void BuildCssClass(StringBuilder cssClassBuilder)
		{
			if (cssClassBuilder == null)
				throw new ArgumentNullException("cssClassBuilder");

			base.BuildCssClass(cssClassBuilder);
			Daldalio.Adaxes.Web.Utils.HtmlUtils.AddCssClass(cssClassBuilder, DefaultCssClass);
		}

		#endregion

		/// <summary>
		/// Lists e-mail addresses group by group: the group title, then one line per address,
		/// the primary address of the group in bold.
		/// </summary>
		private class EmailAddressViewer : Panel, EmailAddressesExchangeParametersViewerPresenter._IEmailAddressViewer
		{
			private const string GroupCssClass = "emailAddrViewer-group";
			private const string GroupTitleCssClass = "emailAddrViewer-groupTitle";
			private const string AddressCssClass = "emailAddrViewer-address";

			/// <summary>
			/// Each call appends a new group and nothing is cleared, so repeated calls show groups
			/// twice; an empty array gives a title with no address lines.
			/// </summary>
			public void AddEMailAddressGroup(string group, Pair[] addresses)
			{
				if (addresses == null)
				{
					throw new ArgumentNullException("addresses");
				}

				Panel groupPanel = new Panel();
				Controls.Add(groupPanel);
				groupPanel.CssClass = GroupCssClass;

				Label titleLabel = new Label();
				groupPanel.Controls.Add(titleLabel);
				titleLabel.CssClass = GroupTitleCssClass;
				titleLabel.Text = group;

				foreach (Pair address in addresses)
				{
					Panel addressPanel = new Panel();
					groupPanel.Controls.Add(addressPanel);
					addressPanel.CssClass = AddressCssClass;

					Label addressLabel = new Label();
					addressPanel.Controls.Add(addressLabel);
					addressLabel.Text = (string)address.First;
					addressLabel.Font.Bold = (bool)address.Second;
				}
			}
		}
	}
}
