using System.Collections.Generic;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Web.Directory;

namespace Daldalio.Adaxes.Web.ManageDirectory
{
    /// <summary>
    /// <para>The interface to be implemented by the membership member select page.</para>
    /// </summary>
    public interface ISelectMembershipObjectPage : IViewBase
    {
        /// <summary>
        /// Gets the search base object path.
        /// </summary>
        /// <value>The search base object path.</value>
        string SearchBaseObjectPath { get; }
        /// <summary>
        /// Gets the name of an object to search.
        /// </summary>
        /// <value>The name of the object.</value>
        string SearchObjectName { get; }
        /// <summary>
        /// Whether the search may cover domains beyond those managed by the service, as on the
        /// object selection page.
        /// </summary>
        bool CanSearchInAllDirectoryScope { get; set; }
        /// <summary>
        /// Gets the the adsPath of target object.
        /// </summary>
        /// <value>The the adsPath of target object.</value>
        string TargetObjectPath { get; }
        /// <summary>
        /// Gets or sets the target object.
        /// </summary>
        /// <value>The target object.</value>
        IAdmTop TargetObject { get; set; }
        /// <summary>
        /// Sets the root domains for the nested domains filter; selectedDomain names the domain
        /// selected initially. Each ManagedDomain in the collection is one root.
        /// </summary>
        void SetRootDomains( ICollection<ManagedDomain> domains, string selectedDomain );
    }
}
