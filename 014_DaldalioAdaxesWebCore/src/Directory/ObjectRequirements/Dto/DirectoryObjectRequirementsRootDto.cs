/*
 * Describes one candidate root directory object with its criteria, whether it is the default, and
 * its display priority.
 */
using Daldalio.Adaxes.Models.Directory;
using Daldalio.Adaxes.Models.Directory.Criteria;

namespace Daldalio.Adaxes.Web.Core.Directory.ObjectRequirements.Dto;

public class DirectoryObjectRequirementsRootDto
{
    public DirectoryObjectDto Object { get; set; }

    public CriteriaDto Criteria { get; set; }

    public bool Default { get; set; }

    public int DisplayPriority { get; set; }
}
