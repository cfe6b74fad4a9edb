/*
 * Fetches the children of a browse tree node: the pseudo-root "top" yields the cached managed
 * domains, any other node a one-level search for containers and organizational units under its DN.
 * FindChildNodes blocks its caller until the search reports completion, so the view calls it from
 * a thread-pool thread.
 */
using System.Collections.Generic;
using System.Threading;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Web.UI.Configuration.Forms.Dialogs.SearchDn;
using Daldalio.Adaxes.Web.UI.Configuration.Utils.Extensions;
using Daldalio.Adaxes.WinForms.Common.MVP;

using SearcherService = Daldalio.Adaxes.Web.UI.Configuration.Forms.Dialogs.SearchDn.SearcherService;
using Helper = Daldalio.Adaxes.Web.UI.Configuration.Forms.Dialogs.SearchDn.Helper;
using DnItemData = Daldalio.Adaxes.Web.UI.Configuration.Forms.Dialogs.SearchDn.DnItemData;
using Daldalio.Adaxes.Ldap;

namespace Daldalio.Adaxes.Web.UI.Configuration.Forms.Dialogs.BrowseContainer
{
	internal class Presenter : PresenterBase<ViewModel>
	{
		private static readonly System.StringComparer cmp = System.StringComparer.OrdinalIgnoreCase;

		private IAdmService admService;
		internal SynchronizationContext UiContext { get; private set; }

		internal Presenter(ViewModel model, IAdmService admServiceArg, SynchronizationContext context)
			: base(model)
		{
			this.admService = admServiceArg;
			this.UiContext = context;
		}

		/// <summary>
		/// Returns an empty list for null input. When the search ends with an exception it goes to
		/// errorHandlerArg, and whatever items arrived are still returned.
		/// </summary>
		internal IList<DnItemData> FindChildNodes(DnItemData parentData, System.Action<System.Exception> errorHandlerArg)
		{
			List<DnItemData> result = new List<DnItemData>();
			if (parentData == null)
			{
				return result;
			}

			if (cmp.Equals("top", parentData.ObjectType))
			{
				return Helper.GetCachedManagedDomainsItemDatas(admService);
			}

			bool completed = false;

			// The search gets a plain SynchronizationContext, not UiContext.
			SynchronizationContext localContext = new SynchronizationContext();
			ThreadPool.QueueUserWorkItem((s) =>
			{
				string filter = FilterBuilder.CombineWithOr("objectClass", new[] { "container", "organizationalUnit" });

				SearcherService searcherService = new SearcherService(
					admService,
					parentData.Dn,
					filter,
					localContext,
					(dataItem) =>
					{
						// Batches are appended as the search delivers them.
						result.AddRange(dataItem);
					},
					(state) =>
					{
						completed = true;

						System.Action<System.Exception> errorHandler = errorHandlerArg;
						if (errorHandler != null)
						{
							System.Exception ex = state as System.Exception;
							if (ex != null)
							{
								errorHandler(ex);
							}
						}
					},
					ADS_SCOPEENUM.ADS_SCOPE_ONELEVEL);

				searcherService.StartAsync();
			});

			// Polls every 30 ms until the completion callback sets completed; the caller's thread
			// stays blocked for the whole search, and nothing limits the wait.
			while (!completed)
			{
				Thread.Sleep(30);
			}

			return result;
		}
	}
}
