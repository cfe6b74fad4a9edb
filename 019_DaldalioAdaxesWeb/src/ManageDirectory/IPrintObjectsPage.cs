using System.Collections.Generic;
using System.Web;
using System.Security.Permissions;
using Daldalio.Adaxes.Interop.Adsi;

namespace Daldalio.Adaxes.Web.ManageDirectory
{
    /// <summary>
    /// <para>The interface implemented by the print objects page.</para>
    /// </summary>
    public interface IPrintObjectsPage : IViewBase
    {
        /// <summary>
        /// Gets the adspathes of 
        /// the directory objects to be printed.
        /// </summary>
        /// <value>The print object paths.</value>
        ICollection<string> PrintObjectPaths { get; }

        /// <summary>
        /// Gets or sets the search base object path.
        /// </summary>
        /// <value>The search base object path.</value>
        string SearchBaseObjectPath { get; set; }

        /// <summary>
        /// Gets or sets the search scope.
        /// </summary>
        /// <value>The search scope.</value>
        ADS_SCOPEENUM SearchScope { get; set; }

        /// <summary>
        /// Gets or sets the search filter.
        /// </summary>
        /// <value>The search filter.</value>
        string SearchFilter { get; set; }
    }
}
