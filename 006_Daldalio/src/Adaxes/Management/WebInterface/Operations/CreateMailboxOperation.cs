/*
 * Describes the create-mailbox operation, whose CreateExchangeMailboxSettings sit in one field
 * behind two properties. CreateMailboxSettings creates default settings on first read and is what
 * ToDto and FromDto use, so conversion always works on a non-null settings object.
 * CreateMailboxSettingsInternal hands the raw field to the XML serializer, so unset settings
 * produce no element.
 */
using System.Xml.Serialization;
using Daldalio.Adaxes.Management.WebInterface.Exchange;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Operations;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Management.WebInterface.Operations
{
	[XmlRoot( ElementName = "createMailbox", Namespace = AdaxesXml.NamespaceUri )]
	public class CreateMailboxOperation : OperationBase
	{
		private CreateExchangeMailboxSettings createMailboxSettings;

		/// <summary>
		/// Specifies create mailbox settings
		/// </summary>
		[XmlIgnore]
		public CreateExchangeMailboxSettings CreateMailboxSettings
		{
			get { return createMailboxSettings ?? ( createMailboxSettings = new CreateExchangeMailboxSettings() ); }
			set { createMailboxSettings = value; }
		}

		/// <summary>
		/// Specifies create mailbox settings
		/// </summary>
		[XmlElement( "createMailboxSettings", Namespace = AdaxesXml.NamespaceUri )]
		public CreateExchangeMailboxSettings CreateMailboxSettingsInternal
		{
			get { return createMailboxSettings; }
			set { createMailboxSettings = value; }
		}
		public override OperationType OperationType => OperationType.CreateMailbox;

		public override OperationDtoBase ToDto( WebInterfaceConvertToDtoOptions options )
		{
			CreateMailboxOperationDto dto = new CreateMailboxOperationDto();
			FillDtoCore( dto );
			dto.CreateMailboxSettings = CreateMailboxSettings.ToDto();

			return dto;
		}

		public override void FromDto( OperationDtoBase dto )
		{
			FromDtoCore( dto );

			var createOperationDto = (CreateMailboxOperationDto)dto;
			// The cast throws InvalidCastException for a different DTO type. Null settings in the
			// DTO keep the stored settings unchanged.
			if ( createOperationDto.CreateMailboxSettings != null )
			{
				CreateMailboxSettings.FromDto( createOperationDto.CreateMailboxSettings );
			}
		}
	}
}
