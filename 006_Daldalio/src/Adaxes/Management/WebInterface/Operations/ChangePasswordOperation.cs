/*
 * Describes the change-password operation, which holds password change settings and a message
 * shown after the change. Each value has two properties over one field. The XmlIgnore property
 * creates a default instance on first read and is used by ToDto and FromDto. The Internal property
 * hands the raw field to the serializer, so an unset value is not written as an element.
 */
using System.Xml.Serialization;
using Daldalio.Adaxes.Management.WebInterface.Common;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Operations;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Management.WebInterface.Operations
{
	[XmlRoot( ElementName = "changePassword", Namespace = AdaxesXml.NamespaceUri )]
	public class ChangePasswordOperation: OperationBase
	{
		private ConfigurableText customMessage;
		private ChangePasswordSettings parameters;

		/// <summary>
		/// Specifies a message to be displayed once the user changes their password.
		/// </summary>
		[XmlIgnore]
		public ConfigurableText CustomMessage
		{
			get
			{
				return customMessage ?? ( customMessage = new ConfigurableText() );
			}
			set
			{
				customMessage = value;
			}
		}

		/// <summary>
		/// Specifies password change settings.
		/// </summary>
		[XmlIgnore]
		public ChangePasswordSettings Parameters
		{
			get
			{
				// The default is built from fixed constructor arguments the first time Parameters
				// is read while the field is null, and it stays in the field afterwards.
				return parameters ?? ( parameters =  new ChangePasswordSettings("", false, true, true) );
			}
			set
			{
				parameters = value;
			}
		}

		/// <summary>
		/// Specifies a message to be displayed once the user changes their password.
		/// </summary>
		[XmlElement( "customMessage", Namespace = AdaxesXml.NamespaceUri )]
		public ConfigurableText CustomMessageInternal
		{
			get
			{
				return customMessage;
			}
			set
			{
				customMessage = value;
			}
		}

		/// <summary>
		/// Specifies password change settings.
		/// </summary>
		[XmlElement( "parameters", Namespace = AdaxesXml.NamespaceUri )]
		public ChangePasswordSettings ParametersInternal
		{
			// Returns null until Parameters or ParametersInternal assigns or creates a value,
			// which leaves the parameters element out of the output.
			get
			{
				return parameters;
			}
			set
			{
				parameters = value;
			}
		}
		public override OperationType OperationType => OperationType.ChangePassword;

		public override OperationDtoBase ToDto( WebInterfaceConvertToDtoOptions options )
		{
			ChangePasswordOperationDto dto = new ChangePasswordOperationDto();
			FillDtoCore( dto );
			dto.Parameters = Parameters.ToDto();
			dto.CustomMessage = CustomMessage.ToDto();

			return dto;
		}

		public override void FromDto( OperationDtoBase dto )
		{
			FromDtoCore( dto );
			var changePasswordOperationDto = (ChangePasswordOperationDto)dto;
			// Null parts of the DTO leave the stored values unchanged; non-null parts are applied
			// onto the existing or newly created instances.
			if ( changePasswordOperationDto.Parameters != null )
			{
				Parameters.FromDto( changePasswordOperationDto.Parameters );
			}

			if ( changePasswordOperationDto.CustomMessage != null )
			{
				CustomMessage.FromDto( changePasswordOperationDto.CustomMessage );
			}
		}
	}
}
