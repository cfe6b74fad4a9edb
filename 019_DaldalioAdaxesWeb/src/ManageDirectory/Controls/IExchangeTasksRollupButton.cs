using System;
using System.Web.UI;
using Daldalio.Adaxes.Web.Configuration.Exchange;
using Daldalio.Adaxes.Web.Common.Controls;

namespace Daldalio.Adaxes.Web.ManageDirectory.Controls
{
	/// <summary>
	/// Represents a section control containing a list of available Exchange operations.
	/// </summary>
	public interface IExchangeTasksRollupButton : IRollupButton
	{
		/// <summary>
		/// Occurs when an Exchange operation has been requested.
		/// </summary>
		event EventHandler<ExchangeTaskEventArgs> TaskSelected;

		/// <summary>
		/// Gets a value indicating whether any operation is visible in the control.
		/// </summary>
		bool IsAnyTaskVisible { get; }

		/// <summary>
		/// Gets or sets a value indicating whether the "Exchange attributes" operation is visible.
		/// </summary>
		bool ExchangePropertiesVisible { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether the "Create mailbox" operation is visible.
		/// </summary>
		bool CreateMailboxVisible { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether the "Move mailbox" operation is visible.
		/// </summary>
		bool MoveMailboxVisible { get; set; }
		
		/// <summary>
		/// Gets or sets a value indicating whether the "Delete mailbox" operation is visible.
		/// </summary>
		bool DeleteMailboxVisible { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether the "Mail-enable" operation is visible.
		/// </summary>
		bool MailEnableVisible { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether the "Mail-enable" operation is visible for Office365 group.
		/// </summary>
		bool GroupMailEnableVisible { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether the "Mail-disable" operation is visible.
		/// </summary>
		bool MailDisableVisible { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether the "Remove Exchange attributes" operation is visible.
		/// </summary>
		bool RemoveExchangeAttributesVisible { get; set; }

		/// <summary>
		/// Configures the control using a custom configuration element instance.
		/// </summary>
		void Configure(ExchangeTaskOperationParametersElement configurationParameters);

		/// <summary>
		/// Hides operations defined by provided ExchangeAllowedOperationsInfo object.
		/// </summary>
		void HideNotAllowedTasks(Common.ExchangeAllowedOperationsInfo allowedOperationsInfo);
	}
}
