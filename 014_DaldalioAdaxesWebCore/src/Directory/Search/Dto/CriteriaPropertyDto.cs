/*
 * Plain data object describing a directory property that criteria can be built on, with its
 * naming, value syntax and cardinality flags; it holds no logic.
 */
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Directory.Schema;

namespace Daldalio.Adaxes.Web.Core.Directory.Search.Dto;

/// <summary>
/// Property available for criteria
/// </summary>
public class CriteriaPropertyDto
{
    public string Name { get; set; }
    public string DisplayName { get; set; }
    public SyntaxType Syntax { get; set; }
    public bool MultiValued { get; set; }
    public bool CanBeEmpty { get; set; }
    public DirectoryTypes DirectoryType { get; set; }
}
