/*
 * Configures the operation that removes a report's schedule. It reports
 * OperationType.ReportUnschedule and leaves DTO conversion to ToDtoCore and FromDtoCore.
 */
namespace Daldalio.Adaxes.Management.WebInterface.Operations
{
	using System.Xml.Serialization;
	using Models.WebApp.WebInterfaceConfiguration.Operations;
	#region Class ReportUnscheduleOperation

	/// <summary>
	/// This root name and namespace must match stored XML for it to deserialize, so renaming either
	/// stops it from loading.
	/// </summary>
	[XmlRoot(ElementName = "reportUnschedule", Namespace = "http://daldalio.com/adaxes")]
	public class ReportUnscheduleOperation : OperationBase
	{
		public override OperationType OperationType
		{
			get
			{
				return OperationType.ReportUnschedule;
			}
		}

		public ReportUnscheduleOperation() : base(true) { }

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
