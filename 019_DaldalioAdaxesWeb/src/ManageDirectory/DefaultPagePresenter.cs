/*
 * Loads the directory tree page. It first binds the managed forests known to the nearest service.
 * It then searches one level under the business units configuration container, once for containers
 * and once for business unit objects, and binds each list to the view. If that container is not
 * found, the view gets a message and the forests stay bound. Any other COM failure during the load
 * is shown as an error result and ends the load.
 */
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Web.Directory;
using Daldalio.Adaxes.Web.Resources;
using Daldalio.Adaxes.Adsi;

namespace Daldalio.Adaxes.Web.ManageDirectory
{
    /// <summary>
    /// Presenter of the form that displays directory tree.
    /// </summary>
    public class DefaultPagePresenter : SkeletonPresenter<IDefaultPage>
    {
        /// <summary>
        /// Presenter's constructor.
        /// </summary>
        /// <param name="view">The owner view.</param>
        public DefaultPagePresenter(IDefaultPage view) : base(view) { }

		/// <summary>
		/// Performs initialization of the view.
		/// </summary>
		public override void Load()
		{
			ExecutionContext context = View.ExecutionContext;

            try
            {
                base.Load();

                ManagedDomainCache managedDomains = new ManagedDomainCache(context.NearestService);
                View.BindForests(managedDomains.GetForests());

                // Retrieve business units
                try
                {
                    DirectoryObjectInfoDalc directory = new DirectoryObjectInfoDalc(context);

                    string configSearchRoot = context.NearestService.Backend.GetConfigurationContainerPath("BusinessUnits");

                    // Retrieve business unit containers
                    string businessUnitFilter = FilterBuilder.Create("objectCategory", "container");
                    // One-level scope returns only direct children of the configuration root, with
                    // only objectClass requested for each.
                    View.BindBusinessUnitContainers(directory.SearchObjects(configSearchRoot, businessUnitFilter, ADS_SCOPEENUM.ADS_SCOPE_ONELEVEL,
                        new string[] { "objectClass" }, null, null, false));

                    businessUnitFilter = FilterBuilder.Create("objectCategory", "adm-BusinessUnit");
                    View.BindBusinessUnits(directory.SearchObjects(configSearchRoot, businessUnitFilter, ADS_SCOPEENUM.ADS_SCOPE_ONELEVEL,
                        new string[] { "objectClass" }, null, null, false));
                }
                catch (COMException ex)
                {
                    // Only the "no such object" error is absorbed here. In that case the view gets
                    // a message instead of the business unit lists.
                    const int ERROR_DS_NO_SUCH_OBJECT = 8240;
                    if (ex.ErrorCode == ComHresult.FromWin32(ERROR_DS_NO_SUCH_OBJECT))
                    {
                        View.NoBusinessUnitMessage = ManageDirectoryStrings.ErrorNotAllowedBusinessUnits;
                    }
                    else
                    {
                        // The rethrow passes every other error to the outer handler, which reports
                        // it.
                        throw;
                    }
                }
            }
            catch (COMException ex)
            {
                // Anything already bound before the failure, such as the forests, stays bound; the
                // view is only given the error result.
                OperationResult operationResult = new OperationResult(ex, null);
				View.DisplayResult(operationResult);
                return;
            }
		}
    }
}
