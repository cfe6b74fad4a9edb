using Daldalio.Adaxes.Interop.Adsi.BusinessRules;
using Daldalio.Adaxes.Models.Directory.DirectoryObjectReference;

namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.SignIn.RedirectionConditions;

/// <summary>Location condition.</summary>
public class LocationRedirectionConditionDto : RedirectionConditionDtoBase
{
    /// <summary>Gets redirection condition type.</summary>
    public override RedirectionConditionType Type => RedirectionConditionType.Location;

    /// <summary>Gets or sets location operator.</summary>
    public ADM_ISOPERATOR_ENUM Operator { get; set; }

    /// <summary>Gets or sets container.</summary>
    public DirectoryObjectReferenceDto Container { get; set; }

    /// <summary>Gets or sets a value indicating whether only direct child objects are enumerated rather than all child objects.</summary>
    public bool OneLevel { get; set; }
}
