/*
 * Declares the delete email address operation, which has no settings of its own. It reports its
 * operation type and passes conversion to and from the transfer object to the shared base helpers.
 */
using System.Xml.Serialization;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Operations;

namespace Daldalio.Adaxes.Management.WebInterface.Operations
{
	/// <summary>
	/// Represents the delete email address operations.
	/// </summary>
	[XmlRoot("deleteEmail", Namespace = "http://daldalio.com/adaxes")]
	public class DeleteEmailOperation : OperationBase
	{
		public override OperationType OperationType => OperationType.DeleteEmailAddress;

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
