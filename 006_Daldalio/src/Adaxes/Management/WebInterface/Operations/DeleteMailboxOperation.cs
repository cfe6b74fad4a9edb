/*
 * Declares the delete mailbox operation with no settings of its own. It reports its type and
 * leaves conversion to and from the transfer object to the base helpers ToDtoCore and FromDtoCore.
 */
using System.Xml.Serialization;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Operations;

namespace Daldalio.Adaxes.Management.WebInterface.Operations
{
	/// <summary>
	/// Represents the delete mailbox operations.
	/// </summary>
	[XmlRoot("deleteMailbox", Namespace = "http://daldalio.com/adaxes")]
	public class DeleteMailboxOperation : OperationBase
	{
		public override OperationType OperationType => OperationType.DeleteMailbox;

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
