/*
 * Directory object requirements that add two criteria: one for containers to exclude and one
 * limiting selection to certain containers.
 */
using System.Diagnostics.CodeAnalysis;
using Daldalio.Adaxes.Models.Directory.Criteria;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Models.Directory
{
	public class ContainerDirectoryObjectRequirementsDto : DirectoryObjectRequirementsDto
	{
		public CriteriaDto ExcludeContainersCriteria { get; set; }
		public CriteriaDto OnlyContainersCriteria { get; set; }
	}
}
