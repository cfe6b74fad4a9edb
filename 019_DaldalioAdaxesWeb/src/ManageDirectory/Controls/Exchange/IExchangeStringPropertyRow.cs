using Daldalio.Adaxes.Web.Common.Controls;

namespace Daldalio.Adaxes.Web.ManageDirectory.Controls.Exchange
{
	/// <summary>
	/// Represents web-control, which is a row of a parameter table. The parameter type is a string.
	/// </summary>
	public interface IExchangeStringPropertyRow : IExchangePropertyRow
	{
		/// <summary>
		/// Sets an exchange parameter value, which is displayed in the row value cell.
		/// </summary>
		string Value { set; }
	}
}
