/*
 * Carries a request to collapse or expand one list view group, where the group id may be null.
 */
namespace Daldalio.Adaxes.Web.Core.ListView;

public class SetListViewGroupStateModel
{
    private readonly int? groupId;
    private readonly bool isCollapsed;

    public SetListViewGroupStateModel(int? groupId, bool isCollapsed)
    {
        this.groupId = groupId;
        this.isCollapsed = isCollapsed;
    }

    public int? GroupId => this.groupId;

    public bool IsCollapsed => this.isCollapsed;
}
