/*
 * Configures the operation for managing an approval's approvers. It reports
 * OperationType.ApprovalsManageApprovers and leaves DTO conversion both ways to ToDtoCore and
 * FromDtoCore.
 */
namespace Daldalio.Adaxes.Management.WebInterface.Operations
{
	using System.Xml.Serialization;
	using Models.WebApp.WebInterfaceConfiguration.Operations;
	#region Class ApprovalsManageApproversOperation

	/// <summary>
	/// Stored XML must carry this root name and namespace to deserialize into this type, so
	/// changing either stops it from loading.
	/// </summary>
	[XmlRoot(ElementName = "approvalsManageApprovers", Namespace = "http://daldalio.com/adaxes")]
	public class ApprovalsManageApproversOperation : OperationBase
	{
		public override OperationType OperationType
		{
			get
			{
				return OperationType.ApprovalsManageApprovers;
			}
		}

		public ApprovalsManageApproversOperation() : base(true) { }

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
