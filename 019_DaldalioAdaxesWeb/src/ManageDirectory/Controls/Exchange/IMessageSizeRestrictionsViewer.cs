using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Interop.Adsi.Exchange;

namespace Daldalio.Adaxes.Web.ManageDirectory.Controls.Exchange
{
	/// <summary>
	/// Represents a web-control allowing to view Message Size Restrictions parameters.
	/// </summary>
	public interface IMessageSizeRestrictionsViewer : IPanel
	{

		/// <summary>
		/// Displays Message Size Restrictions exchange parameters, represented by <c>messageSizeRestrictions</c>.
		/// </summary>
		/// <param name="messageSizeRestrictions">An <c>IAdmExchangeMessageSizeRestrictions</c>
		/// object that represents message size restrictions exchange parameters.</param>
		void DisplayParameters(IAdmExchangeMessageSizeRestrictions messageSizeRestrictions);

		/// <summary>
		/// Gets or sets a value indicating if the Receiving Size panel is visible
		/// </summary>
		bool ReceivingMsgSizeVisible{ get; set; }

		/// <summary>
		/// Gets or sets a value indicating if the Sending Size panel is visible
		/// </summary>
		bool SendingMsgSizeVisible { get; set; }
	}
}
