using System.ComponentModel.DataAnnotations;

using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Models.Directory;
using Daldalio.Adaxes.Models.Directory.Criteria;

namespace Daldalio.Adaxes.Web.Core.Directory.Search.Dto;

/// <summary>
/// Session for holding directory search results as a tree
/// </summary>
public class DirectorySearchSessionDto
{
    /// <summary>
    /// The session ID
    /// </summary>
    public Guid Id { get; set; }

    /// <summary>
    /// Root objects returned during session creation
    /// </summary>
    public DirectoryObjectDto[] Roots { get; set; }

    /// <summary>
    /// Idle timeout in seconds
    /// </summary>
    public int IdleTimeout { get; set; }
}

/// <summary>
/// Data for building new directory search session. If <see cref="Criteria"/> is specified, it is used directly
/// for building new session, otherwise predefined criteria from <see cref="Object"/> is used.
/// </summary>
public class CreateDirectorySearchSessionRootDto
{
    /// <summary>
    /// Specifies object that enters the session to build new results tree from. It's children will form a tree
    /// found during the search with the provided criteria. If <see cref="Criteria"/> is empty, default criteria
    /// that skips non-user-manageable objects will be applied.
    /// </summary>
    [Required]
    public DirectoryObjectKey Object { get; set; }

    /// <summary>
    /// Criteria that will be used to build session's results tree.
    /// </summary>
    [Required]
    public CriteriaDto Criteria { get; set; }
}

/// <summary>
/// An entry in a search session tree
/// </summary>
public class DirectoryTreeNodeDto
{
    /// <summary>
    /// Directory tree context information
    /// </summary>
    public DirectoryObjectDto DirectoryObject { get; set; }

    /// <summary>
    /// Child nodes
    /// </summary>
    public List<DirectoryTreeNodeDto> Children { get; } = [];
}
