/*
 * Declares the delete operation, which adds no settings. It returns its operation type and hands
 * both directions of transfer object conversion to the shared base helpers.
 */
using System.Xml.Serialization;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Operations;

namespace Daldalio.Adaxes.Management.WebInterface.Operations
{
	/// <summary>
	/// Represents the delete operations.
	/// </summary>
	[XmlRoot("delete", Namespace = "http://daldalio.com/adaxes")]
	public class DeleteOperation : OperationBase
	{
		public override OperationType OperationType
		{
			get { return OperationType.Delete; }
		}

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
