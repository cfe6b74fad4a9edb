/*
 * Value form of a MembershipRules property; data-annotation validation requires the Rules array.
 */
using System.ComponentModel.DataAnnotations;
using Daldalio.Adaxes.Models.Directory.MembershipRules;

namespace Daldalio.Adaxes.Models.Directory;

[Serializable]
public class MembershipRulesValueDto
{
    [Required]
    public MembershipRuleDto[] Rules { get; set; }
}
