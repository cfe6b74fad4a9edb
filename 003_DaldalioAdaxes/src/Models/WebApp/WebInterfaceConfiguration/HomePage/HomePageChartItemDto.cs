/*
 * Settings for one home page chart tied to a report by id; ReportInfo is serialized under the JSON
 * name "$$reportInfo" instead of its property name.
 */
using System;
using System.Text.Json.Serialization;

namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.HomePage;

public class HomePageChartItemDto
{
	public string Id { get; set; }

	public string Title { get; set; }

	public Guid ReportId { get; set; }

	public bool Enabled { get; set; }

	public ReportArgumentsDto ReportArguments { get; set; }

	public bool ForceUseTotalCountChart { get; set; }

	[JsonPropertyName("$$reportInfo")]
	public ReportInfoDto ReportInfo { get; set; }
}
