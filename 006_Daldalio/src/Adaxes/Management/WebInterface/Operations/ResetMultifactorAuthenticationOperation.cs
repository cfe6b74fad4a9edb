/*
 * Configures the operation typed OperationType.ResetMultifactorAuthentication and passes DTO
 * conversion both ways to the base class. It declares no constructor, so the base's parameterless
 * constructor runs.
 */
namespace Daldalio.Adaxes.Management.WebInterface.Operations
{
	using System.Xml.Serialization;
	using Models.WebApp.WebInterfaceConfiguration.Operations;
	#region Class ResetMultifactorAuthenticationOperation

	/// <summary>
	/// XmlSerializer matches this root name and namespace when reading, so changing either stops
	/// stored XML from loading.
	/// </summary>
	[XmlRoot(ElementName = "resetMultifactorAuthentication", Namespace = "http://daldalio.com/adaxes")]
	public class ResetMultifactorAuthenticationOperation : OperationBase
	{
		public override OperationType OperationType
		{
			get
			{
				return OperationType.ResetMultifactorAuthentication;
			}
		}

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
