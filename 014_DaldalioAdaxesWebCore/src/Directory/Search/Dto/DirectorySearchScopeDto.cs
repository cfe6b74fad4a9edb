/*
 * Defines the JSON-serialisable shapes a search scope can take. They range from searching
 * everywhere or below a base object to deleted objects, group members and personal scopes. The
 * abstract base carries the polymorphism setup, so a client chooses a concrete scope by its
 * discriminator. Scopes that accept a criteria filter derive from CriteriaAwareScopeDto.
 */
using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Models.Directory.Criteria;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Settings.Dto;

namespace Daldalio.Adaxes.Web.Core.Directory.Search.Dto;

/// <summary>
/// System.Text.Json writes and reads a type discriminator, by default the "$type" property, and
/// maps the registered names to these classes. Only the five types listed here are registered on
/// this base.
/// </summary>
[JsonPolymorphic]
[JsonDerivedType(typeof(AggregateScopeDto), AggregateScopeDto.TypeName)]
[JsonDerivedType(typeof(ChildObjectsScopeDto), ChildObjectsScopeDto.TypeName)]
[JsonDerivedType(typeof(DeletedObjectsScopeDto), DeletedObjectsScopeDto.TypeName)]
[JsonDerivedType(typeof(EverywhereScopeDto), EverywhereScopeDto.TypeName)]
[JsonDerivedType(typeof(ManagedAccountsScopeDto), "ManagedAccounts")]
public abstract class DirectorySearchScopeDto
{
    /// <summary>
    /// It is kept out of JSON because it follows from the concrete type rather than from client
    /// input; it stays false unless a scope overrides it.
    /// </summary>
    [JsonIgnore]
    public virtual bool MayIncludeObjectsInTombstone => false;
}

public class AggregateScopeDto : DirectorySearchScopeDto
{
    public const string TypeName = "Aggregate";
    /// <summary>
    /// Inner scopes are typed as the base, so each can be any registered scope, including another
    /// aggregate.
    /// </summary>
    public DirectorySearchScopeDto[] InnerScopes { get; set; }
    public bool TrackDuplicates { get; set; }
    public bool IgnoreBaseObjectNotFoundException { get; set; }
}

public class ChildObjectsScopeDto : CriteriaAwareScopeDto
{
    public const string TypeName = "ChildObjects";
    [Required]
    public DirectoryObjectKey BaseObject { get; set; }
    public ChildObjectsScopeDepth Depth { get; set; }
    public bool IncludeNotSuitableParents { get; set; }
}

public class DeletedObjectsScopeDto : CriteriaAwareScopeDto
{
    public const string TypeName = "DeletedObjects";
    public string BaseContainer { get; set; }

    /// <summary>
    /// In this file, only the deleted-objects scope overrides the flag, reporting that it may
    /// return objects in the tombstone.
    /// </summary>
    public override bool MayIncludeObjectsInTombstone => true;
}

public class EverywhereScopeDto : CriteriaAwareScopeDto
{
    public const string TypeName = "Everywhere";
    public string DefaultDomain { get; set; }
    public string[] AllowedDomains { get; set; }
}

public class GroupMembersScopeDto : DirectorySearchScopeDto
{
    public const string TypeName = "GroupMembers";
    public DirectoryObjectKey Group { get; set; }
    public bool DirectMembersOnly { get; set; }
    public Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common.CriteriaSettingsDto CriteriaSettings { get; set; }
}

public class MyDepartmentScopeDto : DirectorySearchScopeDto
{
    public const string TypeName = "MyDepartment";
}

public class MyManagedObjectsScopeDto : DirectorySearchScopeDto
{
    public const string TypeName = "MyManagedObjects";
}

public class MyTeamScopeDto : DirectorySearchScopeDto
{
    public const string TypeName = "MyTeam";
}

public class BasketScopeDto : DirectorySearchScopeDto
{
    public const string TypeName = "Basket";
}

public class BusinessUnitMembersScopeDto : DirectorySearchScopeDto
{
    public const string TypeName = "BusinessUnitMembers";
    public DirectoryObjectKey BusinessUnit { get; set; }
}

/// <summary>
/// Only the everywhere, child-objects and deleted-objects scopes derive from this class and so
/// carry an optional criteria filter.
/// </summary>
public abstract class CriteriaAwareScopeDto : DirectorySearchScopeDto
{
    public CriteriaDto Criteria { get; set; }
}
