/*
 * Report home page content item: a report id with its arguments, plus report info serialized under
 * the JSON name "$$reportInfo".
 */
using System;
using System.Text.Json.Serialization;

namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.HomePage;

public class ReportHomePageContentItemDto : HomePageContentItemDtoBase
{
	public override HomePageContentType Type => HomePageContentType.Report;

	public Guid ReportId { get; set; }

	public ReportArgumentsDto ReportArguments { get; set; }

	[JsonPropertyName("$$reportInfo")]
	public ReportInfoDto ReportInfo { get; set; }
}
