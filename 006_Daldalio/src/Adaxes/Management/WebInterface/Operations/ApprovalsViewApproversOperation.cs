/*
 * Configures the operation for viewing an approval's approvers. It reports
 * OperationType.ApprovalsViewApprovers and passes DTO conversion in both directions to the base
 * class.
 */
namespace Daldalio.Adaxes.Management.WebInterface.Operations
{
	using System.Xml.Serialization;
	using Models.WebApp.WebInterfaceConfiguration.Operations;
	#region Class ApprovalsViewApproversOperation

	/// <summary>
	/// This root name and namespace must match stored XML for it to deserialize, so changing either
	/// stops it from loading.
	/// </summary>
	[XmlRoot(ElementName = "approvalsViewApprovers", Namespace = "http://daldalio.com/adaxes")]
	public class ApprovalsViewApproversOperation : OperationBase
	{
		public override OperationType OperationType
		{
			get
			{
				return OperationType.ApprovalsViewApprovers;
			}
		}

		public ApprovalsViewApproversOperation() : base(true) { }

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
