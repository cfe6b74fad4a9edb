using Daldalio.Adaxes.Interop.Adsi.BusinessRules;
using Daldalio.Adaxes.Models.Directory.DirectoryObjectReference;

namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.SignIn.RedirectionConditions;

/// <summary>Business unit member condition.</summary>
public class BusinessUnitRedirectionConditionDto : RedirectionConditionDtoBase
{
    /// <summary>Gets redirection condition type.</summary>
    public override RedirectionConditionType Type => RedirectionConditionType.BusinessUnitMember;

    /// <summary>Gets or sets business unit filter operator.</summary>
    public ADM_ISOPERATOR_ENUM Operator { get; set; }

    /// <summary>Gets or sets business unit.</summary>
    public DirectoryObjectReferenceDto BusinessUnit { get; set; }
}
