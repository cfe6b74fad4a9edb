/*
 * Holds the mail-flow configuration as three sub-sections (delivery options, message size
 * restrictions and message delivery restrictions), serialized as XML child elements and converted
 * to and from ExchangeMailFlowSettingsDto. Each sub-section field starts as a new instance, and
 * each setter turns null into a default instance, so the conversion methods use the sub-objects
 * without null checks. The two export methods pick, by recipient type, which sub-sections carry
 * stored values and which get empty DTOs. FromDto copies back only the sub-sections the incoming
 * DTO supplies.
 */
using System.Xml.Serialization;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Exchange;

#nullable disable
namespace Daldalio.Adaxes.Management.WebInterface.Exchange;

public class ExchangeMailFlowSettings
{
	private ExchangeDeliveryOptionsSettings deliveryOptions = new ExchangeDeliveryOptionsSettings();

	private ExchangeMessageSizeRestrictionsSettings sizeRestrictions = new ExchangeMessageSizeRestrictionsSettings();

	private ExchangeMessageDeliveryRestrictionsSettings deliveryRestrictions = new ExchangeMessageDeliveryRestrictionsSettings();

	[XmlElement("deliveryOptions", Namespace = "http://daldalio.com/adaxes")]
	public ExchangeDeliveryOptionsSettings DeliveryOptions
	{
		get
		{
			return deliveryOptions;
		}
		set
		{
			// Null is replaced by a default instance so that ToMailboxDto and FromDto can
			// dereference this property without a check.
			deliveryOptions = value ?? new ExchangeDeliveryOptionsSettings();
		}
	}

	[XmlElement("messageSizeRestrictions", Namespace = "http://daldalio.com/adaxes")]
	public ExchangeMessageSizeRestrictionsSettings MessageSizeRestrictions
	{
		get
		{
			return sizeRestrictions;
		}
		set
		{
			sizeRestrictions = value ?? new ExchangeMessageSizeRestrictionsSettings();
		}
	}

	/// <summary>
	/// This element name starts with a capital M, unlike its siblings. XML names are
	/// case-sensitive, so stored documents must use exactly this spelling.
	/// </summary>
	[XmlElement("MessageDeliveryRestrictions", Namespace = "http://daldalio.com/adaxes")]
	public ExchangeMessageDeliveryRestrictionsSettings MessageDeliveryRestrictions
	{
		get
		{
			return deliveryRestrictions;
		}
		set
		{
			deliveryRestrictions = value ?? new ExchangeMessageDeliveryRestrictionsSettings();
		}
	}

	public ExchangeMailFlowSettingsDto ToNotMailboxDto(ExchangePropertiesRecipientType recipientType)
	{
		// The delivery-restrictions section is exported for MailEnabledUser, GroupMailbox and
		// RoomMailbox, and the size section for those three plus MailEnabledContact. Delivery
		// options are never exported on this path. For example, MailEnabledContact yields its
		// stored size flags but empty delivery-restriction and delivery-option DTOs.
		bool groupMailbox = recipientType == ExchangePropertiesRecipientType.MailEnabledUser || recipientType == ExchangePropertiesRecipientType.GroupMailbox || recipientType == ExchangePropertiesRecipientType.RoomMailbox;
		bool MsgSizeRestrictions = recipientType == ExchangePropertiesRecipientType.MailEnabledUser || recipientType == ExchangePropertiesRecipientType.GroupMailbox || recipientType == ExchangePropertiesRecipientType.RoomMailbox || recipientType == ExchangePropertiesRecipientType.MailEnabledContact;
		return new ExchangeMailFlowSettingsDto
		{
			DeliveryOptions = new ExchangeDeliveryOptionsSettingsDto(),
			MessageDeliveryRestrictions = (groupMailbox ? MessageDeliveryRestrictions.ToDto() : new ExchangeMessageDeliveryRestrictionsSettingsDto()),
			MessageSizeRestrictions = (MsgSizeRestrictions ? MessageSizeRestrictions.ToDto() : new ExchangeMessageSizeRestrictionsSettingsDto())
		};
	}

	public ExchangeMailFlowSettingsDto ToMailboxDto(ExchangePropertiesRecipientType recipientType)
	{
		// Only UserMailbox, SharedMailbox and EquipmentMailbox get their stored values. Any other
		// type gets a DTO whose sections this code leaves unset.
		if (recipientType != ExchangePropertiesRecipientType.UserMailbox && recipientType != ExchangePropertiesRecipientType.SharedMailbox && recipientType != ExchangePropertiesRecipientType.EquipmentMailbox)
		{
			return new ExchangeMailFlowSettingsDto();
		}
		return new ExchangeMailFlowSettingsDto
		{
			DeliveryOptions = DeliveryOptions.ToDto(),
			MessageDeliveryRestrictions = MessageDeliveryRestrictions.ToDto(),
			MessageSizeRestrictions = MessageSizeRestrictions.ToDto()
		};
	}

	public void FromDto(ExchangeMailFlowSettingsDto dto)
	{
		// A section that is null in the DTO keeps its current values instead of being reset. The
		// dto argument itself must be non-null.
		if (dto.DeliveryOptions != null)
		{
			DeliveryOptions.FromDto(dto.DeliveryOptions);
		}
		if (dto.MessageSizeRestrictions != null)
		{
			MessageSizeRestrictions.FromDto(dto.MessageSizeRestrictions);
		}
		if (dto.MessageDeliveryRestrictions != null)
		{
			MessageDeliveryRestrictions.FromDto(dto.MessageDeliveryRestrictions);
		}
	}
}
