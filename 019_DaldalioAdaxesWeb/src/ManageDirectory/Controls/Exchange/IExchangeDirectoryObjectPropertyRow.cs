using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Interop.Adsi;

namespace Daldalio.Adaxes.Web.ManageDirectory.Controls.Exchange
{
	/// <summary>
	/// Represents a web-control, which is a row of a parameter table. A parameter is a link
	/// for an object path which is displayed with the link for the email address.
	/// </summary>
	public interface IExchangeDirectoryObjectPropertyRow : IExchangeStringPropertyRow
	{
		/// <summary>
		/// Displays the directory object in the row value cell.
		/// </summary>
		void DisplayDirectoryObject(IAdmObjectReference objectReference);

		/// <summary>
		/// Sets the message being displayed in the row value cell when the stored object is null
		/// </summary>
		string EmptyMessage { set; }
	}
}
