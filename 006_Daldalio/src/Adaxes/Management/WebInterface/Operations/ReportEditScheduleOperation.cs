/*
 * Configures the operation for editing a report's schedule. It reports
 * OperationType.ReportEditSchedule, and DTO conversion both ways goes to the base class.
 */
namespace Daldalio.Adaxes.Management.WebInterface.Operations
{
	using System.Xml.Serialization;
	using Models.WebApp.WebInterfaceConfiguration.Operations;
	#region Class ReportEditScheduleOperation

	/// <summary>
	/// XmlSerializer reads this type only from a root with this name and namespace, so changing
	/// either stops stored XML from loading.
	/// </summary>
	[XmlRoot(ElementName = "reportEditSchedule", Namespace = "http://daldalio.com/adaxes")]
	public class ReportEditScheduleOperation : OperationBase
	{
		public override OperationType OperationType
		{
			get
			{
				return OperationType.ReportEditSchedule;
			}
		}

		public ReportEditScheduleOperation() : base(true) { }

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
