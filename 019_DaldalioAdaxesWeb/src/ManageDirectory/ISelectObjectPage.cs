using System.Web;
using System.Security.Permissions;
using System.Collections.Generic;
using Daldalio.Adaxes.Web.Directory;

namespace Daldalio.Adaxes.Web.ManageDirectory
{
    /// <summary>
    /// <para>The interface to be implemented by a user control 
    /// presenting the object selection page</para>
    /// </summary>
    public interface ISelectObjectPage : IViewBase
    {
        /// <summary>
        /// Gets or sets a value indicating whether the domains that cannot be managed with Adaxes should be searched.
        /// </summary>
        /// <value><c>true</c> if search in all directory scope; otherwise, <c>false</c>.</value>
        bool CanSearchInAllDirectoryScope { get; set; }
        /// <summary>
        /// Gets the name of the current domain.
        /// </summary>
        /// <value>The name of the current domain.</value>
        string CurrentDomainName { get; }
        /// <summary>
        /// Gets the name of an object to search.
        /// </summary>
        /// <value>The name of the object.</value>
        string SearchObjectName { get; }
        /// <summary>
        /// Gets the collection of strings representing the types of the objects to search.
        /// </summary>
        /// <value>The object types filter.</value>
        ICollection<string> SearchObjectTypes { get; }
        /// <summary>
        /// Gets a value indicating whether the search is to be conducted in the Active Directory forest the current domain belongs to.
        /// </summary>
        /// <value><c>true</c> if search only in current forest; otherwise, <c>false</c>.</value>
        bool SearchOnlyInCurrentForest { get; }
        /// <summary>
        /// Gets a value indicating whether to select security principals only.
        /// </summary>
        /// <value><c>true</c> if select principals; otherwise, <c>false</c>.</value>
        bool SelectPrincipals { get; }
        /// <summary>
        /// Sets the root domains for nested domains filter.
        /// </summary>
        /// <value>A collection of root domains (<see cref="ManagedDomain"/> objects)
        /// for the nested domains filter.</value>
        void SetRootDomains( ICollection<ManagedDomain> domains, string selectedDomain );
    }
}
