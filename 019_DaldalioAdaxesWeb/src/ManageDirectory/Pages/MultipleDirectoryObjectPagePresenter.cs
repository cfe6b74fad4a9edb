/*
 * Base for pages that act on a set of directory objects. The set is either the single object bound
 * from the path, or a list cached by an earlier page and named by the dataId query parameter. A
 * cached list of exactly one object is turned into a path-based URL by a redirect. LoadView hands
 * the set to the main control, loads any cached operation results named by resultDataId, and
 * starts a pinger with every cache id it read. Load failures show an error and redirect to the
 * default page.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.ManageDirectory.UserControls;
using Daldalio.Adaxes.Web.Resources;
using Daldalio.Adaxes.Web.Utils;
using SR = System.StringComparer;

namespace Daldalio.Adaxes.Web.ManageDirectory.Pages
{
	public abstract class MultipleDirectoryObjectPagePresenter<T> : DirectoryObjectPagePresenter<T>
		where T : IMultipleDirectoryObjectPage
	{
		/// <summary>
		/// Holds the cache ids read by InitView and LoadView and is handed to the pinger. InitView
		/// must run first for the dataId entry to be included.
		/// </summary>
		private List<Guid> crossPageDataIds = new List<Guid>();

		protected MultipleDirectoryObjectPagePresenter(T view)
			: base(view)
		{
		}

		protected override void InitView()
		{
			if (View.Context.Request.QueryString["dataId"] == null)
			{
				base.InitView();
				if (View.CurrentObjectInfo != null)
				{
					View.SetDirectoryObjects(new[] { View.CurrentObjectInfo });
				}
			}
			else
			{
				Guid dataGuid;
				try
				{
					dataGuid = new Guid(View.Context.Request.QueryString["dataId"]);
				}
				catch (FormatException exception)
				{
					HandleLoadDataError(exception.Message);
					return;
				}

				IList<DirectoryObjectInfo> objectsFromCache;
				try
				{
					objectsFromCache =
						(IList<DirectoryObjectInfo>) CrossPageDataManager.Instance.GetData(dataGuid);
				}
				catch (CacheItemNotFoundException)
				{
					HandleLoadDataError(Strings.ErrorInfoSelectedObjectExpired);
					return;
				}

				// A single cached object is redirected to the same page with path set to that
				// object and dataId dropped, so that request takes the single-object branch. For
				// example, ?dataId=X&mode=1 becomes ?mode=1&path=<object path>.
				if (objectsFromCache.Count == 1)
				{
					var queryParameters = new NameValueCollection();
					foreach (string parameter in View.Context.Request.QueryString.AllKeys)
					{
						// The comparison ignores case, so Path or DATAID in the incoming URL is
						// also dropped before the new path is added.
						if (!SR.OrdinalIgnoreCase.Equals(parameter, "path")
							&& !SR.OrdinalIgnoreCase.Equals(parameter, "dataId"))
						{
							queryParameters.Add(parameter, View.Context.Request.QueryString[parameter]);
						}
					}
					queryParameters.Add("path",
						objectsFromCache[0].Path.ToString());
					var toRedirect = UrlBuilder.BuildUrl(
						View.Context.Request.AppRelativeCurrentExecutionFilePath, queryParameters);
					
					View.Context.Response.Redirect(toRedirect);
					return;
				}

				this.crossPageDataIds.Add(dataGuid);
				View.SetDirectoryObjects(objectsFromCache);
			}
		}

		protected override void LoadView()
		{
			base.LoadView();
			View.MainControl.SetTargetObject(View.DirectoryObjects);
			if (View.Context.Request.QueryString["resultDataId"] != null)
			{
				Guid resultGuid;
				try
				{
					resultGuid = new Guid(View.Context.Request.QueryString["resultDataId"]);
				}
				catch (FormatException exception)
				{
					HandleLoadDataError(exception.Message);
					return;
				}

				IList<OperationInfo> resultsFromCache;
				try
				{
					resultsFromCache =
						(IList<OperationInfo>) CrossPageDataManager.Instance.GetData(resultGuid);
				}
				catch (CacheItemNotFoundException)
				{
					HandleLoadDataError(Strings.ErrorInfoOperationResultExpired);
					return;
				}

				this.crossPageDataIds.Add(resultGuid);
				View.SetOperationResults(resultsFromCache);
			}

			if (this.crossPageDataIds.Count > 0)
			{
				// The interval is a tenth of the idle lifetime in milliseconds, so a lifetime of
				// 20 minutes gives 120000 ms, or ten pings per lifetime.
				View.InitCrossPageDataPinger(this.crossPageDataIds.ToArray(),
					(int) (CrossPageDataManager.IdleItemLifetime.TotalMilliseconds / 10));
			}

			if (View.CurrentObjectInfo != null)
			{
				var propertyNamesRequired = new HashSet<string>(SR.OrdinalIgnoreCase);
				View.MainControl.AddRequiredProperties(propertyNamesRequired);
				View.CurrentObjectInfo.FetchProperties(propertyNamesRequired);
			}
		}

		protected override void OnErrorCurrentObjectBinding(Exception exception)
		{
			if (exception == null)
				throw new ArgumentNullException("exception");

			HandleLoadDataError(exception.Message);
		}

		/// <summary>
		/// The error is displayed first and then "~/Default.aspx" is passed to
		/// RedirectToOriginalPage.
		/// </summary>
		private void HandleLoadDataError(string message)
		{
			View.Page.DisplayResult(new OperationResult(message, OperationResultType.Error));
			RedirectToOriginalPage("~/Default.aspx");
		}
	}
}
