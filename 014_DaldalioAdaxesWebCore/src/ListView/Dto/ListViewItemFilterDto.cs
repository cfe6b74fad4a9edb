/*
 * Polymorphic request forms of item filters. System.Text.Json reads a numeric type discriminator
 * to pick the concrete subclass. Each subclass's ToFilter then builds the matching
 * ListViewItemFilter from its fields, as ListViewFilterParams.FromDto does for every entry.
 */
using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;
using Daldalio.Adaxes.Web.Core.ListView.Filter;

namespace Daldalio.Adaxes.Web.Core.ListView.Dto;

/// <summary>
/// The discriminator numbers are part of the wire format, so changing or reusing one changes how
/// existing request bodies deserialize.
/// </summary>
[JsonPolymorphic]
[JsonDerivedType(typeof(ListViewItemFilterObjectTypeDto), 0)]
[JsonDerivedType(typeof(ListViewItemFilterUsersDto), 1)]
[JsonDerivedType(typeof(ListViewItemFilterGroupsDto), 2)]
[JsonDerivedType(typeof(ListViewItemFilterComputersDto), 3)]
[JsonDerivedType(typeof(ListViewItemFilterPathDto), 4)]
[JsonDerivedType(typeof(ListViewItemFilterForbiddenIdsDto), 5)]
public abstract class ListViewItemFilterDto
{
    public abstract ListViewItemFilter ToFilter();
}


public class ListViewItemFilterUsersDto : ListViewItemFilterDto
{
    public UsersListViewItemFilterRestriction Restriction { get; set; }

    public override ListViewItemFilter ToFilter()
    {
        return new UsersListViewItemFilter(Restriction);
    }
}


public class ListViewItemFilterObjectTypeDto : ListViewItemFilterDto
{
    [Required]
    public string ObjectType { get; set; }

    public override ListViewItemFilter ToFilter()
    {
        return new ObjectTypeListViewItemFilter(ObjectType);
    }
}

public class ListViewItemFilterPathDto : ListViewItemFilterDto
{
    /// <summary>
    /// Restriction may be null or empty, and the resulting path filter then accepts any directory
    /// object.
    /// </summary>
    public string Restriction { get; set; }

    public override ListViewItemFilter ToFilter()
    {
        return new PathListViewItemFilter(Restriction);
    }
}
