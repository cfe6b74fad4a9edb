/*
 * Configures the cancel operation for approvals. It reports OperationType.ApprovalsCancel, and
 * ToDtoCore and FromDtoCore in the base class do the DTO conversion.
 */
namespace Daldalio.Adaxes.Management.WebInterface.Operations
{
	using System.Xml.Serialization;
	using Models.WebApp.WebInterfaceConfiguration.Operations;
	#region Class ApprovalsCancelOperation

	/// <summary>
	/// Reading stored XML requires this exact root name and namespace, so renaming them stops
	/// existing settings from loading.
	/// </summary>
	[XmlRoot(ElementName = "approvalsCancel", Namespace = "http://daldalio.com/adaxes")]
	public class ApprovalsCancelOperation : OperationBase
	{
		public override OperationType OperationType
		{
			get
			{
				return OperationType.ApprovalsCancel;
			}
		}

		public ApprovalsCancelOperation() : base(true) { }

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
