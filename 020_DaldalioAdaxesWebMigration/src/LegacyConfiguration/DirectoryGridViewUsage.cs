using System.Configuration;
using System.Reflection;

namespace Daldalio.Adaxes.Web.Migration.LegacyConfiguration
{
    /// <summary>
    ///   Provides values that specify the usage of the directory select list (or other similar grid view controls).<br />
    ///   Actually all values but <see cref="Unspecified" /> denote sections from
    ///   a <see cref="WebInterfaceSection"/> configuration section, where directory objects grids are used.
    ///   
    ///   <seealso cref="ConfigurationValidatorAttribute"/>
    ///   <seealso cref="PropertyInfo.GetValue(object, object[])"/>
    ///   <seealso cref="PropertyInfo.SetValue(object, object, object[])"/>
    /// </summary>
    /// <remarks>
    ///   This enum is shared between WebUI and web configuration.
    /// </remarks>
    public enum DirectoryGridViewUsage
    {
        /// <summary>
        ///   An unspecified usage of the grid view control.
        /// </summary>
        Unspecified = 0,

        /// <summary>
        ///   Specifies usage of the directory select list in the Browse Active Directory pane.
        /// </summary>
        BrowseActiveDirectory = 1,

        /// <summary>
        ///   Specifies usage of the directory select list in the Business Unit Viewer.
        /// </summary>
        BusinessUnitViewer = 2,

        /// <summary>
        ///   Specifies usage of the directory select list in search components (Find, Search and My Team components).
        /// </summary>
        SearchComponent = 3,

        /// <summary>
        ///   Specifies usage of the directory select list in reports components (Browse _Reports_ and Reports).
        /// </summary>
        ReportsComponent = 4,

        /// <summary>
        ///   Specifies usage of the directory select list in the Favorites component.
        /// </summary>
        FavoritesComponent = 5,

        /// <summary>
        ///   Specifies usage of the directory select list in the Basket component.
        /// </summary>
        BasketComponent = 6,

        /// <summary>
        ///   Specifies usage of the directory select list in the My Team component.
        /// </summary>
        MyTeamComponent = 7,

        /// <summary>
        ///   Specifies usage of the directory select list in the My Department component.
        /// </summary>
        MyDepartmentComponent = 8,

        /// <summary>
        ///   Specifies usage of the directory select list in the My Created Objects component.
        /// </summary>
        MyManagedObjectsComponent = 9,

        /// <summary>
        ///   Specifies usage of the directory select list in the Group Members section of object pages.
        /// </summary>
        GroupMembersSection = 10,

        /// <summary>
        ///   Specifies usage of the directory select list in the Parent Group section of object pages.
        /// </summary>
        ParentGroupSection = 11,

        /// <summary>
        ///   Specifies usage of the directory select list in an SelectObjectControl instance.
        /// </summary>
        SelectObjectControl = 12
    }
}
