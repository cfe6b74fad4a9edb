/*
 * Configures the operation typed OperationType.RemoveFromBasket. DTO conversion in both directions
 * is passed to the base class's ToDtoCore and FromDtoCore.
 */
namespace Daldalio.Adaxes.Management.WebInterface.Operations
{
	using System.Xml.Serialization;
	using Models.WebApp.WebInterfaceConfiguration.Operations;
	#region Class RemoveFromBasketOperation

	
	/// <summary>
	/// The type is written and read under the root element removeFromGroup, so stored XML must use
	/// that name.
	/// </summary>
	[XmlRoot(ElementName = "removeFromGroup", Namespace = "http://daldalio.com/adaxes")]
	public class RemoveFromBasketOperation : OperationBase
	{
		public override OperationType OperationType
		{
			get
			{
				return OperationType.RemoveFromBasket;
			}
		}

		public RemoveFromBasketOperation() : base(true) { }

		public override OperationDtoBase ToDto()
		{
			return ToDtoCore();
		}

		public override void FromDto(OperationDtoBase dto)
		{
			FromDtoCore(dto);
		}
	}

	#endregion
}
