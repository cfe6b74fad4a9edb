using System.Text.Json.Serialization;
using Daldalio.Adaxes.Interop.Adsi.BusinessRules;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.SignIn.RedirectionConditions;

namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.SignIn;

/// <summary>Web interface selection rule.</summary>
public class WebInterfaceSelectionRuleDto
{
    /// <summary>Gets or sets web interface identifier.</summary>
    public Guid WebInterface { get; set; }

    /// <summary>Gets or sets rule conditions logical operator.</summary>
    public ADM_LOGICALOPERATION_ENUM LogicalOperator { get; set; }

    /// <summary>Gets or sets conditions.</summary>
    [JsonConverter(typeof(RedirectionConditionDtoListJsonConverter))]
    public RedirectionConditionDtoBase[] Conditions { get; set; }
}
