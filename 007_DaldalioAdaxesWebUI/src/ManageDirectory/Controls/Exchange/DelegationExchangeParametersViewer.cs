/*
 * Read-only counterpart of the delegation editor: one ExchangePropertiesTable with Send As, Send
 * on Behalf Of and Full Access rows, followed by an edit button. LoadParameters hands the mail
 * parameters to the presenter, which fills the rows through the explicit interface properties.
 * Each row shows the NotDelegated text when its list is empty. At pre-render the first visible row
 * is tagged with the "firstRow" class.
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
	/// User control for viewing Exchange mailbox delegation parameters.
	/// </summary>
	internal class DelegationExchangeParametersViewer : ExchangeParametersViewer, DelegationExchangeParametersViewerPresenter._IDelegationExchangeParametersViewer
	{
		private const string defaultCssClass = "delegationViewer";

		#region Controls

		private ExchangeIconLinkListRow sendAsRow;
		private ExchangeIconLinkListRow sendOnBehalfOfRow;
		private ExchangeIconLinkListRow fullAccessRow;
		#endregion

		protected override IPresenter CreatePresenter()
		{
			return new DelegationExchangeParametersViewerPresenter(this);
		}

		/// <summary>
		/// The cast relies on Presenter being the object built by CreatePresenter.
		/// </summary>
		protected override void LoadParameters(Interop.Adsi.Exchange.IAdmExchangeMailParameters parameters)
		{
			((DelegationExchangeParametersViewerPresenter)Presenter).LoadParameters(parameters);
		}

		#region Child Controls Management

		IExchangeIconLinkListRow DelegationExchangeParametersViewerPresenter._IDelegationExchangeParametersViewer.SendAsRow
		{
			get
			{
				EnsureChildControls();
				return sendAsRow;
			}
		}

		IExchangeIconLinkListRow DelegationExchangeParametersViewerPresenter._IDelegationExchangeParametersViewer.SendOnBehalfOfRow
		{
			get
			{
				EnsureChildControls();
				return sendOnBehalfOfRow;
			}
		}

		IExchangeIconLinkListRow DelegationExchangeParametersViewerPresenter._IDelegationExchangeParametersViewer.FullAccessRow
		{
			get
			{
				EnsureChildControls();
				return fullAccessRow;
			}
		}

		protected override void CreateChildControls()
		{
			base.CreateChildControls();

			Panel panel = new Panel();
			Controls.Add(panel);

			ExchangePropertiesTable table = new ExchangePropertiesTable();
			panel.Controls.Add(table);

			sendAsRow = new ExchangeIconLinkListRow(ManageDirectoryStrings.SendAs);
			sendAsRow.EmptyListMesage = ManageDirectoryStrings.NotDelegated;
			table.AddRow(sendAsRow, false, true);

			sendOnBehalfOfRow = new ExchangeIconLinkListRow(ManageDirectoryStrings.SendOnBehalfOf);
			sendOnBehalfOfRow.EmptyListMesage = ManageDirectoryStrings.NotDelegated;
			table.AddRow(sendOnBehalfOfRow, false, true);

			fullAccessRow = new ExchangeIconLinkListRow(ManageDirectoryStrings.FullAccess);
			fullAccessRow.EmptyListMesage = ManageDirectoryStrings.NotDelegated;
			// Full Access is the only row added with true as the second argument.
			table.AddRow(fullAccessRow, true, true);

			AddEditButton();
		}

		protected override void OnPreRender(EventArgs e)
		{
			// This runs at pre-render, after row visibility has been set, and before the base
			// pre-render.
			MarkFirstRow();
			base.OnPreRender(e);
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

		/// <summary>
		/// Rows are checked in display order, and only the first visible one gets "firstRow". For
		/// example, if Send As is hidden and the other two are shown, only Send on Behalf Of is
		/// tagged. If none is visible, nothing changes. The assignment replaces the row's CssClass
		/// rather than appending to it.
		/// </summary>
		private void MarkFirstRow()
		{
			if (sendAsRow.Visible)
			{
				sendAsRow.CssClass = "firstRow";
			}
			else if (sendOnBehalfOfRow.Visible)
			{
				sendOnBehalfOfRow.CssClass = "firstRow";
			}
			else if (fullAccessRow.Visible)
			{
				fullAccessRow.CssClass = "firstRow";
			}
		}

		#endregion
	}
}
