using Daldalio.Adaxes.Web.Common.UserControls;
using Daldalio.Adaxes.Web.Configuration.Exchange;

namespace Daldalio.Adaxes.Web.ManageDirectory.UserControls
{
	/// <summary>
	/// Provides the web-form for viewing and editing of Exchange bulk mail parameters.
	/// </summary>
	public interface IExchangeAggregatePropertiesEditor : IMultipleDirectoryObjectControl
	{
		/// <summary>
		/// Gets or sets the configuration parameters for the control
		/// </summary>
		ExchangePropertiesElement ConfigurationParameters { get; set; }

		/// <summary>
		/// Gets or sets the confirmation message that is displayed when the modifications
		/// are applied to the directory objects properly.
		/// </summary>
		string Confirmation { get; set; }
	}
}
