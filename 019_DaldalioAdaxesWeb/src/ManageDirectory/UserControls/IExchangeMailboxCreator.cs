using Daldalio.Adaxes.Web.Common.UserControls;
using Daldalio.Adaxes.Web.Configuration.Exchange;

namespace Daldalio.Adaxes.Web.ManageDirectory.UserControls
{
	/// <summary>
	/// Represents a control for bulk mailbox creation for selected Users or Groups
	/// </summary>
	public interface IExchangeMailboxCreator : IMultipleDirectoryObjectControl
	{
		/// <summary>
		/// Gets or sets the configuration element that defines the behaviour of the child controls
		/// </summary>
		CreateMailboxParametersElement ConfigurationParameters { get; set; }

		/// <summary>
		/// Gets or sets the confirmation message that appears if mailbox(es) has been
		/// successfully created.
		/// </summary>
		string Confirmation { get; set; }
	}
}
