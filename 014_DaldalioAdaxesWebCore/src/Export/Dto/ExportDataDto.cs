using System.Text.Json.Serialization;

namespace Daldalio.Adaxes.Web.Core.Export.Dto
{
	/// <summary>
	/// What an export takes its data from. Type tells the part of the portal, and
	/// <see cref="ExportDataDtoConverter"/> picks the derived class from it when reading JSON; Root,
	/// Basket and ScheduledReports carry nothing more.
	/// </summary>
	[JsonConverter(typeof(ExportDataDtoConverter))]
	public class ExportDataDto
	{
		public ExportDataType Type { get; set; }
	}
}
