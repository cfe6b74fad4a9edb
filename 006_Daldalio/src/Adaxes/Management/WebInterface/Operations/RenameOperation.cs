/*
 * Represents the rename operation, which has no settings beyond the base ones, so its conversions
 * go straight to the base ToDtoCore and FromDtoCore and the options argument is not used.
 */
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Operations;
using System.Xml.Serialization;
namespace Daldalio.Adaxes.Management.WebInterface.Operations
{
	[XmlRoot(ElementName = "rename", Namespace = "http://daldalio.com/adaxes")]
	public class RenameOperation : OperationBase
	{
		public override OperationType OperationType =>
			OperationType.Rename;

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
