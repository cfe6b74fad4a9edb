/*
 * Describes the add-to-basket operation, which has no settings of its own. ToDto builds its DTO
 * entirely through the base ToDtoCore, and FromDto only copies the common fields through
 * FromDtoCore.
 */
using System.Xml.Serialization;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Operations;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Management.WebInterface.Operations
{
	[XmlRoot( ElementName = "addToBasket", Namespace = AdaxesXml.NamespaceUri )]
	public class AddToBasketOperation: OperationBase
	{
		public override OperationType OperationType => OperationType.AddToBasket;

		public override OperationDtoBase ToDto( WebInterfaceConvertToDtoOptions options )
		{
			return ToDtoCore();
		}

		public override void FromDto( OperationDtoBase dto )
		{
			FromDtoCore( dto );
		}
	}
}
