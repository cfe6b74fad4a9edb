/*
 * Restriction for Exchange properties. It filters property, mailbox usage and auto-reply objects
 * and reports whether individual mailbox features are enabled. Mailbox storage is a nested
 * operation. The Filter and Ensure methods return void, so any effect lands on the objects passed
 * in or surfaces as an exception.
 */
using Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto.Properties;
using Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto.Properties.AutoReply;

namespace Daldalio.Adaxes.Web.App.Configuration.Restrictors
{
	public interface IConfigurationRestrictorExchangePropertiesOperation : IConfigurationRestrictorOperation
	{
		void FilterExchangeProperties(ExchangePropertiesDto props);

		void FilterMailboxUsageInfo(ExchangeMailboxUsageInfo usageInfo);

		void FilterAutoReplyConfiguration(ExchangeAutoReplyValueDto autoReplyConfiguration);
		
		bool IsSendAsEnabled();

		bool IsCalendarPermissionEnabled();

		bool IsFullAccessEnabled();

		bool IsMailboxMembersEnabled();

		void EnsureExchangePropertiesRestrictions(ExchangePropertiesDto props);

		IConfigurationRestrictorOperation MailboxStorages { get; }

		bool IsMobileDevicesEnabled();
	}
}
