using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Web.Common.Controls;

namespace Daldalio.Adaxes.Web.ManageDirectory.Controls.Exchange
{
	/// <summary>
	/// Represents UI for editing automatic reply configuration.
	/// </summary>
	public interface IAutomaticRepliesEditor : IWebControl
	{
		/// <summary>
		/// Gets or sets a value indicating whether the automatic replies time 
		/// interval fields are visible on the control.
		/// </summary>
		bool TimePeriodPanelVisible { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether the automatic replies
		/// for inside organization are visible on the control.
		/// </summary>
		bool InsideOrganizationMessagePanelVisible { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether the automatic replies
		/// for outside organization are visible on the control.
		/// </summary>
		bool OutsideOrganizationMessagePanelVisible { get; set; }

		/// <summary>
		/// Loads data from <paramref name="autoReplyConfiguration"/>.
		/// </summary>
		/// <param name="autoReplyConfiguration">The <see cref="IAdmExchangeMailboxAutoReplyConfiguration"/> object
		/// containing configuration.</param>
		void LoadData(IAdmExchangeMailboxAutoReplyConfiguration autoReplyConfiguration);

		/// <summary>
		/// Saves data into <paramref name="autoReplyConfiguration"/>.
		/// </summary>
		/// <param name="autoReplyConfiguration">The <see cref="IAdmExchangeMailboxAutoReplyConfiguration"/> object to
		/// save data into.</param>
		void SaveData(IAdmExchangeMailboxAutoReplyConfiguration autoReplyConfiguration);
	}
}
