/*
 * Represents the send-mail operation, which has no settings beyond the base ones, so its
 * conversions delegate directly to ToDtoCore and FromDtoCore and ignore the options argument.
 */
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Operations;
using System.Xml.Serialization;
namespace Daldalio.Adaxes.Management.WebInterface.Operations
{
	[XmlRoot(ElementName = "sendMail", Namespace = "http://daldalio.com/adaxes")]
	public class SendEmailOperation : OperationBase
	{
		public override OperationType OperationType =>
			OperationType.SendEmail;

		public override OperationDtoBase ToDto(WebInterfaceConvertToDtoOptions options)
		{
			return ToDtoCore();
		}

		public override void FromDto(OperationDtoBase dto)
		{
			FromDtoCore(dto);
		}
	}
}
