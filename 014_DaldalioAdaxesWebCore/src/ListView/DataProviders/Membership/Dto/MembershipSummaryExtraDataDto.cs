/*
 * Counts of direct and indirect memberships, plus whether a primary-group membership exists.
 */
namespace Daldalio.Adaxes.Web.Core.ListView.DataProviders.Membership.Dto;

public class MembershipSummaryExtraDataDto
{
    public int DirectCount { get; set; }

    public int IndirectCount { get; set; }

    public bool HasPrimary { get; set; }
}
