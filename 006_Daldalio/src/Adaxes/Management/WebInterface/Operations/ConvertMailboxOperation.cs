/*
 * Describes the mailbox conversion operation, whose options live in one settings field reached
 * through two properties. Settings creates default options on first read and is what DTO
 * conversion uses. SettingsInternal exposes the raw field to the serializer, so unset options are
 * not written.
 */
using System.Xml;
using System.Xml.Serialization;
using Daldalio.Adaxes.Management.WebInterface.Common;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Operations;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Management.WebInterface.Operations
{
	[XmlRoot( ElementName = "convertMailbox", Namespace = AdaxesXml.NamespaceUri)]
	public class ConvertMailboxOperation : OperationBase
	{
		private ConvertMailboxSettings settings;
		public override OperationType OperationType => OperationType.ConvertMailbox;

		/// <summary>
		/// Options for mailbox conversion.
		/// </summary>
		[XmlIgnore]
		public ConvertMailboxSettings Settings
		{
			get { return settings ?? ( settings = new ConvertMailboxSettings() ); }
			set { settings = value; }
		}

		/// <summary>
		/// Options for mailbox conversion.
		/// </summary>
		[XmlElement( "settings", Namespace = AdaxesXml.NamespaceUri )]
		public ConvertMailboxSettings SettingsInternal
		{
			get { return settings; }
			set { settings = value; }
		}

		public override OperationDtoBase ToDto( WebInterfaceConvertToDtoOptions options )
		{
			var dto = new ConvertMailboxOperationDto();
			FillDtoCore( dto );
			dto.Settings = Settings.ToDto();

			return dto;
		}

		public override void FromDto( OperationDtoBase dto )
		{
			FromDtoCore( dto );

			var mailboxOperationDto = (ConvertMailboxOperationDto)dto;
			
			// For a reference type, default is null, so DTO settings are applied only when
			// present. The cast above throws InvalidCastException for a different DTO type.
			if ( mailboxOperationDto.Settings != default )
				Settings.FromDto( mailboxOperationDto.Settings);
		}
	}
}
