/*
 * Radio button list with the same binding members as IDropDownList: field names, format string,
 * data source, items and selected value.
 */
using System.Web.UI.WebControls;

namespace Daldalio.Adaxes.Web.Common.Controls
{
	#region IRadioButtonList

	public interface IRadioButtonList : IWebControl
	{
		string DataTextField { get; set; }
		string DataTextFormatString { get; set; }
		string DataValueField { get; set; }
		object DataSource { get; set; }
		ListItemCollection Items { get; }
		string SelectedValue { get; set; }
	}

	#endregion
}
