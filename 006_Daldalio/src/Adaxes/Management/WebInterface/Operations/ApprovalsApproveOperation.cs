/*
 * Configures the approve operation for approvals in the web interface. It reports
 * OperationType.ApprovalsApprove and leaves DTO conversion both ways to the base class.
 */
namespace Daldalio.Adaxes.Management.WebInterface.Operations
{
	using System.Xml.Serialization;
	using Models.WebApp.WebInterfaceConfiguration.Operations;
	#region Class ApprovalsApproveOperation

	
	/// <summary>
	/// XmlSerializer matches this root name and namespace when reading, so changing either stops
	/// stored XML from loading.
	/// </summary>
	[XmlRoot(ElementName = "approvalsApprove", Namespace = "http://daldalio.com/adaxes")]
	public class ApprovalsApproveOperation : OperationBase
	{
		public override OperationType OperationType
		{
			get
			{
				return OperationType.ApprovalsApprove;
			}
		}

		public ApprovalsApproveOperation() : base(true) { }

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
