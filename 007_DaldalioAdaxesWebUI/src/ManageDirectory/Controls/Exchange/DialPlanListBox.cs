/*
 * List box of Exchange dial plans. It adds extension-length and phone-context columns after the
 * base columns, and it names its callback operation "LoadDialPlan".
 */
using ResourcesWeb = Resources;
using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.UI.Common.Controls;
using System.Web.UI.WebControls;

namespace Daldalio.Adaxes.Web.UI.ManageDirectory.Controls.Exchange
{
	/// <summary>
	/// List box containing Dial Plans.
	/// </summary>
	public class DialPlanListBox : ExchangeConfigObjectListBox
	{
		/// <summary>
		/// Initializes a new instance of DialPlanListBox.
		/// </summary>
		public DialPlanListBox()
		{
			Width = Unit.Pixel(630);
			Height = Unit.Pixel(180);

			// The name and organization columns get equal width weights of 3.
			NameColumn.ColumnWidthWeight = 3;
			ExchangeOrganizationColumn.ColumnWidthWeight = 3;
		}

		protected override string CallbackOperationName
		{
			get { return "LoadDialPlan"; }
		}

		protected override void AddColumns()
		{
			base.AddColumns();

			// The "digits" field is shown under the extension-length header; the variable name
			// does not match.
			ListBoxColumn SipDomainColumnColumn = new ListBoxColumn("digits", ResourcesWeb.ManageDirectoryStrings.ExtensionLength, 2);
			Columns.Add(SipDomainColumnColumn);

			ListBoxColumn phoneContextColumn = new ListBoxColumn("phoneContext", ResourcesWeb.ManageDirectoryStrings.PhoneContext, 4);
			Columns.Add(phoneContextColumn);
		}
	}
}
