/*
 * Request-shaped data for directory object requirements: default criteria, a subject, a list of
 * roots, a one-level flag and optional warnings.
 */
using Daldalio.Adaxes.Models.Directory.Criteria;

namespace Daldalio.Adaxes.Web.Core.Directory.ObjectRequirements.Dto;

public class DirectoryObjectRequirementsDto
{
	public CriteriaDto? DefaultCriteria { get; set; }
	public DirectoryObjectRequirementSubject? Subject { get; set; }
	/// <summary>
	/// Roots has no setter and starts as an empty list, so callers add entries to it instead of
	/// replacing it.
	/// </summary>
	public IList<DirectoryObjectRequirementsRootDto> Roots { get; } =
		[];
	public bool OneLevel { get; set; }
	public string[]? Warnings { get; set; }
}
