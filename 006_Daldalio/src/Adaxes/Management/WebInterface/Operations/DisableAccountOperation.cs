/*
 * Declares the disable account operation, which has no settings of its own. It reports its
 * operation type and relies on the base helpers ToDtoCore and FromDtoCore for conversion.
 */
using System.Xml.Serialization;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Operations;

namespace Daldalio.Adaxes.Management.WebInterface.Operations
{
	/// <summary>
	/// Represents the disable account operations.
	/// </summary>
	[XmlRoot("disableAccount", Namespace = "http://daldalio.com/adaxes")]
	public class DisableAccountOperation : OperationBase
	{
		public override OperationType OperationType => OperationType.DisableAccount;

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
