/*
 * Represents the reset-account operation, which adds no settings of its own, so both conversions
 * defer to the base ToDtoCore and FromDtoCore and the options argument is ignored.
 */
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Operations;
using System.Xml.Serialization;
namespace Daldalio.Adaxes.Management.WebInterface.Operations
{
	[XmlRoot(ElementName = "resetAccount", Namespace = "http://daldalio.com/adaxes")]
	public class ResetAccountOperation : OperationBase
	{
		public override OperationType OperationType =>
			OperationType.ResetAccount;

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
