using Daldalio.Adaxes.Web.Common.Controls;

namespace Daldalio.Adaxes.Web.ManageDirectory.Controls.Exchange
{
	/// <summary>
	/// Represents a web-control allowing to specify a number value in the limits allowed
	/// by the implementor.
	/// </summary>
	public interface INumberEditor : IWebControl
	{
		/// <summary>
		/// Gets or sets the value in the editor. It may be <c>null</c> reference, which means
		/// that the value is not specified.
		/// </summary>
		string Text { get; set; }
	}
}
