using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.Controls;

namespace Daldalio.Adaxes.Web.ManageDirectory.Controls.AdditionalOperations
{
	/// <summary>
	/// Represents an operation panel for a custom command.
	/// </summary>
	public interface ICustomCommandOperationPanel : IAdditionalOperationPanel
	{
		/// <summary>
		/// Gets or sets a custom command info.
		/// </summary>
		CustomCommandInfo CustomCommandInfo { get; set; }
	}
}
