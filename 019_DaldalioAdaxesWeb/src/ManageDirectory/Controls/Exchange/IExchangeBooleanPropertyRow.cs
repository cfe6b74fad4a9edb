using Daldalio.Adaxes.Web.Common.Controls;

namespace Daldalio.Adaxes.Web.ManageDirectory.Controls.Exchange
{
	/// <summary>
	/// Table row that shows one boolean Exchange property; the value is write-only, so callers keep
	/// their own copy.
	/// </summary>
	public interface IExchangeBooleanPropertyRow : IExchangePropertyRow
	{
		/// <summary>
		/// Gets or sets the name of the exchange property, which is displayed in the row header
		/// </summary>
		string Name { get; set; }

		/// <summary>
		/// Sets a boolean exchange property value, which is displayed in the row value cell.
		/// </summary>
		bool Value { set; }
	}
}
