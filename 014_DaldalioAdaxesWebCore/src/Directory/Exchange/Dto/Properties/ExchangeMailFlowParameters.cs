/*
 * Groups the mail flow sections of a mail-enabled object (delivery options, delivery restrictions,
 * moderation and size limits) into one container with no logic of its own.
 */
namespace Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto.Properties {
	/// <summary>
	/// Class that provides mail flow properties of Exchange 2007/2010/2013 mail-enabled object.
	/// </summary>
	public class ExchangeMailFlowParameters {
		/// <summary>
		/// Every section is null until assigned. This class keeps no modification flags of its own;
		/// the restriction classes shown here track changes per setting.
		/// </summary>
		private ExchangeDeliveryOptionsDto deliveryOptions;

		public ExchangeDeliveryOptionsDto DeliveryOptions {
			get { return deliveryOptions; }
			set { deliveryOptions = value; }
		}
		private ExchangeMessageDeliveryRestrictions messageDeliveryRestrictions;

		public ExchangeMessageDeliveryRestrictions MessageDeliveryRestrictions {
			get { return messageDeliveryRestrictions; }
			set { messageDeliveryRestrictions = value; }
		}
		private ExchangeMessageModerationDto messageModeration;

		public ExchangeMessageModerationDto MessageModeration {
			get { return messageModeration; }
			set { messageModeration = value; }
		}
		private ExchangeMessageSizeRestrictions messageSizeRestrictions;

		public ExchangeMessageSizeRestrictions MessageSizeRestrictions {
			get { return messageSizeRestrictions; }
			set { messageSizeRestrictions = value; }
		}
	
	}
}
