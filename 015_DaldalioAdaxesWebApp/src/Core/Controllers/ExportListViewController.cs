/*
 * Exposes Web API endpoints under api/listView/dataSources/{id}/export that start, poll and cancel
 * the export of one list view data source. Each action finds the data source by id through the
 * base class and works on its Export object, so a client starts an export, reads its result with
 * GetResult, and may cancel it. Detached-remote-object and service-unavailable failures are turned
 * into the errors built by the base-class handlers and thrown.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Web.Http;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.ListView;
using Daldalio.Adaxes.Web.Core.ListView.DataSource;
using Daldalio.Adaxes.Web.Core.ListView.Export;
using Daldalio.Adaxes.Web.Core.OperationExecution;
using Daldalio.Adaxes.Web.App.Configuration.Restrictors;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.Utils;
using Daldalio.Adaxes.Web.Core.Controllers.ListView;
using Daldalio.Adaxes.Web.Core.Utils;
using Daldalio.Adaxes.Web.Core.Http;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Web.Core.Common.Errors;

namespace Daldalio.Adaxes.Web.App.Core.Controllers
{
	/// <summary>
	/// <see cref="ListViewControllerBase"/> inheritor to handle API actions
	/// for exporting list view items.
	/// </summary>
	[RoutePrefix("api/listView/dataSources/{id}/export")]
	public class ExportListViewController : ListViewControllerBase
	{
		private readonly IAppConfigurationRestrictor configurationRestrictor;
		
		public ExportListViewController(ICrossRequestScopeStorage dataSourceScopeStorage,
			AppHttpRequestState requestState, IAppConfigurationRestrictor configurationRestrictor) :
			base(dataSourceScopeStorage, requestState)
		{
			if (configurationRestrictor == null)
				throw new ArgumentNullException("configurationRestrictor");

			this.configurationRestrictor = configurationRestrictor;
		}

		[HttpPost]
		[Route]
		public void Start(Guid id, ExportListViewItemsModel model)
		{
			// Export must be allowed by the configuration restrictor; otherwise the request fails
			// before any data source is looked up.
			if (model == null) throw new ArgumentNullException("model");

			if (!this.configurationRestrictor.Export.IsAllowed)
			{
				throw ErrorUtils.CreateActionNotAllowedException();
			}

			var dataSource = this.GetDataSource(id);
			try
			{
				// Ping runs inside the try before the selection is read, so its failures go
				// through the same handlers below.
				dataSource.Ping();
				// Selected ids are fetched only when the client asked for selected items;
				// otherwise null goes into the export parameters.
				int[] selectedItemIds = model.SelectedOnly
					? dataSource.GetSelectedItemIds()
					: null;
				
				dataSource.Export.Start(
					new ListViewExportParams(model.DocumentOptions, model.Columns, model.Title, selectedItemIds)
				);
			}
			catch (RemoteObjectDetachedException ex)
			{
				throw HandleRemoteObjectDetachedException(ex);
			}
			catch (ServiceUnavailableException ex)
			{
				throw HandleServerUnavailableException(ex);
			}
			catch (InvalidOperationException ex)
			{
				// An InvalidOperationException from the data source becomes HTTP 503 carrying the
				// exception's message.
				throw new WebApiException(ex.Message, HttpStatusCode.ServiceUnavailable);
			}
		}

		[HttpGet]
		[Route]
		public OperationResult GetResult(Guid id)
		{
			var dataSource = this.GetDataSource(id);
			try
			{
				return dataSource.Export.GetResult();
			}
			catch (RemoteObjectDetachedException ex)
			{
				throw HandleRemoteObjectDetachedException(ex);
			}
			catch (ServiceUnavailableException ex)
			{
				throw HandleServerUnavailableException(ex);
			}
			catch (InvalidOperationException ex)
			{
				throw new WebApiException(ex.Message, HttpStatusCode.ServiceUnavailable);
			}
		}

		[HttpDelete]
		[Route]
		public void Cancel(Guid id)
		{
			IListViewDataSource dataSource = this.GetDataSource(id);
			try
			{
				// Unlike Start and GetResult, Cancel maps no InvalidOperationException, so one
				// propagates unchanged.
				dataSource.Export.Cancel();
			}
			catch (RemoteObjectDetachedException ex)
			{
				throw HandleRemoteObjectDetachedException(ex);
			}
			catch (ServiceUnavailableException ex)
			{
				throw HandleServerUnavailableException(ex);
			}
		}
	}
}
