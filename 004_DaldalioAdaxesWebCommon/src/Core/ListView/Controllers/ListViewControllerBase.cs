using System.Web.Http;
using Autofac;
using Daldalio.Adaxes.Web.Common.Core.ListView.DataSource;
using Daldalio.Adaxes.Web.Common.Utils.Http;
using Daldalio.Adaxes.Web.Common.AccessControl.Http;
using Daldalio.Adaxes.Web.Common.Resources;
using System;
using System.Net;
using Daldalio.Adaxes.Web.Common.Configuration;

namespace Daldalio.Adaxes.Web.Common.Core.ListView.Controllers
{
    /// <summary>
    /// Base class of ListView dataSource, selection and items controllers.
    /// </summary>
    [AdmAuthorize]
    [ConfigurationTypeRestrictFilter(
        WebUIConfigurationType.WebUIType,
        WebUIConfigurationType.Configurator)]
    public abstract class ListViewControllerBase : ApiController
    {
        /// <summary>
        /// Holds the lifetime scopes that outlive a single request. Each entry is looked up by id
        /// together with the current principal.
        /// </summary>
        private ICrossRequestScopeStorage dataSourceScopeStorage;
        private ExecutionContext executionContext;

        /// <summary>
        /// Shared base for the list view controllers. Each action gets its data source from the
        /// cross-request scope storage through GetDataSource.
        /// </summary>
        protected ListViewControllerBase(
            ICrossRequestScopeStorage dataSourceScopeStorage,
            ExecutionContext executionContext)
        {
            if (dataSourceScopeStorage == null)
            {
                throw new ArgumentNullException("dataSourceScopeStorage");
            }

            if (executionContext == null)
            {
                throw new ArgumentNullException("executionContext");
            }

            this.dataSourceScopeStorage = dataSourceScopeStorage;
            this.executionContext = executionContext;
        }

        protected ICrossRequestScopeStorage DataSourceScopeStorage
        {
            get { return dataSourceScopeStorage; }
        }

        protected ExecutionContext ExecutionContext
        {
            get { return executionContext; }
        }

        /// <summary>
		/// Gets data source that accordingly to specified
		/// <paramref name="id"/>.
		/// </summary>
		/// <param name="id">Identifier of request scope.</param>
		/// <returns><see cref="IListViewDataSource"/> stored in request scope.</returns>
		/// <exception cref="WebApiException">
		/// Request scope with such id isn't found or data source can't be got.
		/// </exception>
		protected IListViewDataSource GetDataSource(Guid id)
        {
            // Passing the principal ties each data source to the user who created it, so another
            // user's id resolves to not found.
            try
            {
                CrossRequestDataHolder<IListViewDataSource> dataSourceHolder =
                    dataSourceScopeStorage.Get(id, executionContext.Principal)
                    .Resolve<CrossRequestDataHolder<IListViewDataSource>>();

                return dataSourceHolder.Instance;
            }
            catch (CrossRequestScopeNotFoundException)
            {
                throw new WebApiException(
                    Strings.ErrorDataSourceNotFound,
                    HttpStatusCode.NotFound);
            }
        }
    }
}
