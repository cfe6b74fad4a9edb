/*
 * Converts Exchange data between raw service interfaces and web DTOs. This covers object
 * references, mail parameters, mailbox usage, auto-reply settings, calendar permissions and mobile
 * devices. All members but one read raw values into DTOs, while ModifyMailParameters applies a
 * DTO's changes onto raw mail parameters.
 */
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Models.Parameters;
using Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto;
using Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto.Properties;
using Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto.Properties.AutoReply;
using Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto.Properties.MailboxFeatures;

namespace Daldalio.Adaxes.Web.Infrastructure.Directory.Exchange
{
	/// <summary>
	/// Passed to ConvertMailParameters so the conversion can build configuration object IDs from an
	/// object name and type.
	/// </summary>
	public interface IConvertMailParametersContext
	{
		ExchangeConfigObjectIdDto CreateFromObjectName(string name, ExchangeConfigurationObjectType objectType);
	}


	public interface IExchangeConvert
	{
		ExchangeConfigurationObjectDto ToExchangeConfigurationObject(IAdmObjectReference objectReference, ExchangeConfigurationObjectType type);

		ExchangeObjectReferenceDto ConvertFromAdmObjectReference(IAdmObjectReference objectReference);

		/// <summary>
		/// Converts a reference collection into an array of reference DTOs.
		/// </summary>
		ExchangeObjectReferenceDto[] ConvertFromAdmObjectReferences(IAdmObjectReferenceModificationCollection collection);

		ExchangePropertiesDto ConvertMailParameters(IAdmExchangeMailParameters admParameters, IConvertMailParametersContext context);

		ExchangeMailboxUsageInfo ConvertMailboxUsageInfo(IAdmExchangeMailboxUsageInfo admUsageInfo);

		ExchangeAutoReplyValueDto ConvertAutoReply(IAdmExchangeMailboxAutoReplyConfiguration admAutoReplyConfiguration);

		ExchangeCalendarAccessValueDto ConvertCalendarPermissions(IAdmExchangeCalendarPermissionModificationCollection admCalendarPermissions);

		ExchangeMobileDeviceDto[] ConvertMobileDevices(IAdmExchangeMobileDeviceCollection mobileDevices);

		void ModifyMailParameters(IAdmExchangeMailParameters admProps, ExchangePropertiesDto modifications);
	}
}
