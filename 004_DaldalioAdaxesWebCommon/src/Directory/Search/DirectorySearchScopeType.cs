/*
 * Lists ten search scope kinds; with no explicit values, Everywhere is 0 and the default, and
 * DeletetedObjects is 9.
 */
namespace Daldalio.Adaxes.Web.Common.Directory.Search
{
    public enum DirectorySearchScopeType
    {
        Everywhere,
        ChildObjects,
        GroupMembers,
        BusinessUnitMembers,
        Aggregate,
        Basket,
        MyDepartment,
        MyTeam,
        MyManagedObjects,
        DeletetedObjects
    }
}
