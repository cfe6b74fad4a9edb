/*
 * Named group of operation references with a title. Name is required in JSON, and Builtin reports
 * whether the name matches one of five reserved group names.
 */
using System;
using System.Text.Json.Serialization;

namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Operations;

public class OperationGroupDto
{
	public const string GroupNamePrimary = "Primary";
	public const string GroupNameGeneral = "General";
	public const string GroupNameExchange = "Exchange";
	public const string GroupNameCustomCommands = "Custom commands";
	public const string GroupNameSecondary = "Secondary";

	[JsonRequired]
	public string Name { get; set; }

	public string Title { get; set; }

	public OperationRefDto[] Operations { get; set; }

	public bool Builtin
	{
		get
		{
			// Ordinal comparison is exact and case-sensitive: "General" is built in but "general"
			// is not. A null Name matches none of the names and returns false.
			var stringComparison = StringComparer.Ordinal;
			return stringComparison.Equals(Name, GroupNamePrimary)
				|| stringComparison.Equals(Name, GroupNameGeneral)
				|| stringComparison.Equals(Name, GroupNameExchange)
				|| stringComparison.Equals(Name, GroupNameCustomCommands)
				|| stringComparison.Equals(Name, GroupNameSecondary);
		}
	}
}
