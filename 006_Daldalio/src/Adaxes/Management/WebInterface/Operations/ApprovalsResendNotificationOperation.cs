/*
 * Configures the operation that resends approval notifications. It reports
 * OperationType.ApprovalsResendNotification, and the base class's ToDtoCore and FromDtoCore handle
 * DTO conversion.
 */
namespace Daldalio.Adaxes.Management.WebInterface.Operations
{
	using System.Xml.Serialization;
	using Models.WebApp.WebInterfaceConfiguration.Operations;
	#region Class ApprovalsResendNotificationOperation

	
	/// <summary>
	/// XmlSerializer reads this type only from a root with this name and namespace, so renaming
	/// either stops stored XML from loading.
	/// </summary>
	[XmlRoot(ElementName = "approvalsResendNotification", Namespace = "http://daldalio.com/adaxes")]
	public class ApprovalsResendNotificationOperation : OperationBase
	{
		public override OperationType OperationType
		{
			get
			{
				return OperationType.ApprovalsResendNotification;
			}
		}

		public ApprovalsResendNotificationOperation() : base(true) { }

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
