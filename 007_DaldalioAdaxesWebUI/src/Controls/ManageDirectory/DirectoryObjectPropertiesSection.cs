/*
 * Base for sections whose body is a centered table of property rows. PopulateBodyPanel, called
 * while the base section builds its content panel, creates the table; PropertiesTable forces child
 * controls first, so subclasses can always reach the table through it.
 */
using System.Security;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Daldalio.Adaxes.Web.UI.Controls.ManageDirectory
{
	public abstract class DirectoryObjectPropertiesSection : DirectoryObjectSection
	{
		#region Constants

		/// <summary>
		/// Default CSS class of the table; PropertiesTableCssClass overrides it.
		/// </summary>
		private const string propertiesTableCssClass = "propertiesTable";

		#endregion

		#region Fields

		private Table propertiesTable;

		#endregion

		#region Public properties

		public string PropertiesTableCssClass
		{
			get
			{
				return PropertiesTable.CssClass;
			}
			set
			{
				PropertiesTable.CssClass = value;
			}
		}

		#endregion

		#region Non-public properties

		protected Table PropertiesTable
		{
			get
			{
				EnsureChildControls();
				return propertiesTable;
			}
		}

		#endregion

		#region Non-public methods

		protected override void PopulateBodyPanel()
		{
			// The table is wrapped in literal center tags, so it is emitted between them in the
			// body panel.
			BodyPanel.Controls.Add(new LiteralControl("<center>"));

			propertiesTable = new Table();
			propertiesTable.CellPadding = 0;
			propertiesTable.CellSpacing = 0;
			propertiesTable.CssClass = propertiesTableCssClass;
			propertiesTable.HorizontalAlign = HorizontalAlign.Center;
			BodyPanel.Controls.Add(propertiesTable);

			BodyPanel.Controls.Add(new LiteralControl("</center>"));
		}

		#endregion
	}
}
