using Daldalio.Adaxes.Web.Common.Controls;

namespace Daldalio.Adaxes.Web.ManageDirectory.Controls.Exchange
{
	/// <summary>
	/// Base for parameter table rows; both members are write-only display settings.
	/// </summary>
	public interface IExchangePropertyRow : ITableRow
	{
		/// <summary>
		/// Sets an error message for the row.
		/// </summary>
		string ErrorMessage { set; }

		/// <summary>
		/// Sets a separator visibility.
		/// </summary>
		bool SeparatorVisible { set; }
	}
}
