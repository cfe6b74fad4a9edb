using Daldalio.Adaxes.Web.Common.Controls;

namespace Daldalio.Adaxes.Web.ManageDirectory.Controls.Exchange
{
	/// <summary>
	/// Table row whose only content is an error message.
	/// </summary>
	public interface IExchangePropertyErrorRow : ITableRow
	{
		/// <summary>
		/// Gets or sets the error message for the row.
		/// </summary>
		string ErrorMessage { get; set; }
	}
}
