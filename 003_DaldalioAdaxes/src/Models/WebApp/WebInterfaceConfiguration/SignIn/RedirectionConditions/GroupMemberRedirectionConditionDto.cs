using Daldalio.Adaxes.Interop.Adsi.BusinessRules;
using Daldalio.Adaxes.Models.Directory.DirectoryObjectReference;

namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.SignIn.RedirectionConditions;

/// <summary>Group member condition.</summary>
public class GroupMemberRedirectionConditionDto : RedirectionConditionDtoBase
{
    /// <summary>Gets redirection condition type.</summary>
    public override RedirectionConditionType Type => RedirectionConditionType.GroupMember;

    /// <summary>Gets or sets group member filter operator.</summary>
    public ADM_ISOPERATOR_ENUM Operator { get; set; }

    /// <summary>Gets or sets a value indicating whether only direct group members are selected.</summary>
    public bool DirectMembersOnly { get; set; }

    /// <summary>Gets or sets group.</summary>
    public DirectoryObjectReferenceDto Group { get; set; }
}
