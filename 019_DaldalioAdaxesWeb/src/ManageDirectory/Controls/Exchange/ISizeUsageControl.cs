using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Web.Common.Controls;

namespace Daldalio.Adaxes.Web.ManageDirectory.Controls.Exchange
{
	/// <summary>
	/// Control displays information about Used Size and Item Count.
	/// </summary>
	public interface ISizeUsageControl : IView
	{
		/// <summary>
		/// Gets or sets the device's size usage
		/// </summary>
		IAdmByteQuantifiedSize UsedSize { get; set; }

		/// <summary>
		/// Gets or sets the device's warning quota
		/// </summary>
		IAdmByteQuantifiedSize WarningQuota { get; set; }

		/// <summary>
		/// Gets or sets the device's storage quota
		/// </summary>
		IAdmByteQuantifiedSize TotalQuota { get; set; }

		/// <summary>
		/// Gets or sets the total number of items in device
		/// </summary>
		int TotalItemCount { get; set; }
	}
}
