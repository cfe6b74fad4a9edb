/*
 * Configures the change-photo operation of the web interface. It reports OperationType.ChangePhoto
 * and leaves DTO conversion both ways to ToDtoCore and FromDtoCore.
 */
namespace Daldalio.Adaxes.Management.WebInterface.Operations
{
	using System.Xml.Serialization;
	using Models.WebApp.WebInterfaceConfiguration.Operations;
	#region Class ChangePhotoOperation

	/// <summary>
	/// XmlSerializer matches this root name and namespace when reading, so changing either stops
	/// stored XML from loading.
	/// </summary>
	[XmlRoot(ElementName = "changePhoto", Namespace = "http://daldalio.com/adaxes")]
	public class ChangePhotoOperation : OperationBase
	{
		public override OperationType OperationType
		{
			get
			{
				return OperationType.ChangePhoto;
			}
		}

		public ChangePhotoOperation() : base(true) { }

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
