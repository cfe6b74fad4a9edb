/*
 * Configures the deny operation for approvals. It reports OperationType.ApprovalsDeny and passes
 * DTO conversion in both directions to the base class.
 */
namespace Daldalio.Adaxes.Management.WebInterface.Operations
{
	using System.Xml.Serialization;
	using Models.WebApp.WebInterfaceConfiguration.Operations;
	#region Class ApprovalsDenyOperation

	/// <summary>
	/// XmlSerializer uses this root name and namespace both to write and to read, so changing
	/// either stops stored XML from loading.
	/// </summary>
	[XmlRoot(ElementName = "approvalsDeny", Namespace = "http://daldalio.com/adaxes")]
	public class ApprovalsDenyOperation : OperationBase
	{
		public override OperationType OperationType
		{
			get
			{
				return OperationType.ApprovalsDeny;
			}
		}

		public ApprovalsDenyOperation() : base(true) { }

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
