using System.Xml.Serialization;
using Daldalio.Adaxes.Management.WebInterface.Common;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Operations;

namespace Daldalio.Adaxes.Management.WebInterface.Operations
{
    /// <summary>
    /// Represents the edit operation.
    /// </summary>
    [XmlRoot("edit", Namespace = "http://daldalio.com/adaxes")]
	public class EditOperation : OperationBase
	{

		/// <summary>
		/// Gets the type of this operation.
		/// </summary>
		/// <value>A <see cref="OperationType">OperationType</see> for this operation.</value>
		public override OperationType OperationType
		{
			get { return OperationType.Edit; }
		}

		/// <summary>
		/// The options are not used; conversion covers only the shared fields.
		/// </summary>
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
