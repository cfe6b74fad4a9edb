/*
 * Holds reset-password parameters and a custom message, and converts both, together with the base
 * fields, to and from ResetPasswordOperationDto. Each value has a public property that creates a
 * default object on first read and an XML-only property that exposes the raw field. As a result,
 * settings that were never touched stay out of the XML, while code reading the public properties
 * always gets an object.
 */
using Daldalio.Adaxes.Management.WebInterface.Common;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Operations;
using System.Xml.Serialization;
namespace Daldalio.Adaxes.Management.WebInterface.Operations
{
	[XmlRoot(ElementName="resetPassword", Namespace="http://daldalio.com/adaxes")]
	public class ResetPasswordOperation: OperationBase
	{
		private ResetPasswordSettings parameters;

		private ConfigurableText customMessage;

		[XmlIgnore]
		public ResetPasswordSettings Parameters
		{
			get => parameters ?? (parameters = new ResetPasswordSettings());
			set => parameters = value;
		}

		[XmlIgnore]
		public ConfigurableText CustomMessage
		{
			get => customMessage ?? (customMessage = new ConfigurableText());
			set => customMessage = value;
		}

		[XmlElement("parameters", Namespace = "http://daldalio.com/adaxes")]
		public ResetPasswordSettings ParametersInternal
		{
			get => parameters;
			set => parameters = value;
		}

		[XmlElement("customMessage", Namespace = "http://daldalio.com/adaxes")]
		public ConfigurableText CustomMessageInternal
		{
			get => customMessage;
			set => customMessage = value;
		}

		public override OperationType OperationType =>
			OperationType.ResetPassword;

		public override OperationDtoBase ToDto(WebInterfaceConvertToDtoOptions options)
		{
			var dto = new ResetPasswordOperationDto();
			FillDtoCore(dto);
			// Reading through the properties creates and keeps default objects, so after ToDto
			// both values would be written to XML.
			dto.Parameters = Parameters.ToDto();
			dto.CustomMessage = CustomMessage.ToDto();
			return dto;
		}

		public override void FromDto(OperationDtoBase dto)
		{
			FromDtoCore(dto);

			var operationDto = (ResetPasswordOperationDto)dto;
			// A null part of the DTO leaves that setting unchanged.
			if (operationDto.Parameters != null)
			{
				Parameters.FromDto(operationDto.Parameters);
			}
			if (operationDto.CustomMessage != null)
			{
				CustomMessage.FromDto(operationDto.CustomMessage);
			}
		}
	}
}
