/*
 * Collects the selected user-type objects whose domains can run Exchange tasks and sends them to
 * the Exchange task page along with the task to perform. A row is kept only if it is a directory
 * row, its class is supported, and its domain is operating with Exchange supported. A single
 * object is passed directly as a path parameter, and several objects are passed as cross-page
 * data. When no row qualifies, NoObjectsErrorMessage is added as an error result, and no redirect
 * takes place.
 */
namespace Daldalio.Adaxes.Web.Common.Controls
{
	using Daldalio.Adaxes.Adsi;
	using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
	using Daldalio.Adaxes.Web.ManageDirectory;
	using Daldalio.Adaxes.Web.Resources;
	using Daldalio.Adaxes.Web.Utils;
	using System;
	using System.Collections.Generic;

	public abstract class ExchangeTaskCrossPageDataOperationExecutor : CrossPageDataOperationExecutor<DirectoryObjectInfo>
	{
		private static readonly string[] requiredProperties = new string[] { "objectClass", "userAccountControl" };

		/// <summary>
		/// objectClass and userAccountControl are the grid fields these executors ask to be loaded
		/// for each row.
		/// </summary>
		public override ICollection<string> GetRequiredFieldNames()
		{
			return requiredProperties;
		}

		protected abstract ExchangeTask ExchangeTask { get; }
		protected abstract HashSet<string> SupportedObjectClasses { get; }
		protected abstract string NoObjectsErrorMessage { get; }

		protected override string TargetPageUrl
		{
			get	{ return "~/ExchangeTasks.aspx";}
		}

		protected override void AddTargetPageUrlParameters(IDictionary<string, string> urlParameters)
		{
			if (urlParameters == null)
			{
				throw new ArgumentNullException("urlParameters");
			}

			// The task is written into the URL as text, so the target page knows which Exchange
			// task to run.
			urlParameters.Add("exchangeTask", UrlBuilder.ConvertEnumToString(this.ExchangeTask));
		}

		protected override DirectoryObjectInfo ExtractDataItem(GridViewRowDataItem rowDataItem)
		{
			GridViewObjectRowDataItem baseDataItem = rowDataItem as GridViewObjectRowDataItem;

			if (baseDataItem == null)
			{
				return null;
			}

			// Only directory rows carry a DirectoryObject; any other row type is skipped.
			DirectoryGridViewRowDataItem gridRowDataItem = rowDataItem as DirectoryGridViewRowDataItem;

			if (gridRowDataItem == null)
			{
				return null;
			}

			DirectoryObjectInfo objectInfo = gridRowDataItem.DirectoryObject;

			// The class check uses the subclass's set, so its comparer decides how case is
			// handled.
			if (!this.SupportedObjectClasses.Contains(objectInfo.ObjectType))
			{
				return null;
			}

			// check the domain is operational
			string domain = AdsiHelper.GetObjectDomain(objectInfo.Path);

			// A new domain cache is created for each row, built on the request context.
			ManagedDomainCache cache = new ManagedDomainCache(View.Context);
			ManagedDomain domainInfo;
			
			try
			{
				domainInfo = cache.GetDomain(domain);
			}
			catch (InvalidDomainException)
			{
				return null;
			}
			
			if (domainInfo.Status != ADM_MANAGEDDOMAINSTATUS_ENUM.ADM_MANAGEDDOMAINSTATUS_OPERATING ||
				!domainInfo.IsExchangeSupported)
			{
				return null;
			}

			return objectInfo;
		}

		protected override void RedirectToTargetPage()
		{
			// pass the object path directly if only one item was selected
			if (this.DataItems.Count == 1)
			{
				Dictionary<string, string> urlParameters = new Dictionary<string, string>();
				urlParameters.Add("path", this.DataItems[0].Path.ToString());
				urlParameters.Add("ReturnUrl", View.Page.Url);

				this.AddTargetPageUrlParameters(urlParameters);

				// Passing false does not end the response, matching the base redirect.
				View.Context.Response.Redirect(UrlBuilder.BuildUrl(this.TargetPageUrl, urlParameters), false);

				return;
			}

			// pass the selected items as cross-page data otherwise
			base.RedirectToTargetPage();
		}

		protected override void WriteLoadingResultMessage()
		{
			if (this.DataItems.Count == 0)
			{
				OperationResult noElementsResult = new OperationResult(NoObjectsErrorMessage, OperationResultType.Error);
				OperationResults.Add(noElementsResult);
			}
		}
	}
}
