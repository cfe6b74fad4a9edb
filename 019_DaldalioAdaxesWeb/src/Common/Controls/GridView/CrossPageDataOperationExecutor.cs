/*
 * Collects one item per selected row and hands the whole list to another page. Prepare must run
 * first because it creates the list. ProcessRow keeps each non-null item that the subclass
 * extracts. Finish writes the loading message, calls base.Finish, and redirects only if at least
 * one item was collected.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Web;

using Daldalio.Adaxes.Web;
using Daldalio.Adaxes.Web.Resources;
using Daldalio.Adaxes.Web.Utils;

namespace Daldalio.Adaxes.Web.Common.Controls.GridView
{
	public abstract class CrossPageDataOperationExecutor<TDataItem> : GridViewSelectedRowOperationExecutor
		where TDataItem : class
	{
		private List<TDataItem> dataItems;

		protected IList<TDataItem> DataItems
		{
			get { return dataItems; }
		}

		protected abstract string TargetPageUrl
		{
			get;
		}

		public override bool ContinueIfOperationLeft
		{
			get { return false; }
		}

		public override string StatusMessage
		{
			get { return Strings.LoadingSelectedObjects; }
		}

		protected virtual void AddTargetPageUrlParameters(NameValueCollection urlParameters)
		{
		}

		public override void Prepare(IGridView gridView)
		{
			base.Prepare(gridView);
			// A new list is created on each Prepare, so items do not carry over between runs.
			this.dataItems = new List<TDataItem>();
		}

		public override void ProcessRow(GridViewRowDataItem rowDataItem)
		{
			if (rowDataItem == null)
			{
				throw new ArgumentNullException("rowDataItem");
			}

			TDataItem dataItem = ExtractDataItem(rowDataItem);
			if (dataItem != null)
			{
				dataItems.Add(dataItem);
			}
		}

		public override object Finish()
		{
			WriteLoadingResultMessage();
			base.Finish();
			// With no items there is no redirect; the subclass's loading message is left to report
			// it.
			if (dataItems.Count != 0)
			{
				RedirectToTargetPage();
			}

			return null;
		}

		protected virtual void RedirectToTargetPage()
		{
			// The list is stored in CrossPageDataManager and only the returned id travels in the
			// URL, as dataId, together with a ReturnUrl pointing back to the current page.
			Guid id = CrossPageDataManager.Instance.SetData(dataItems);

			NameValueCollection urlParameters = new NameValueCollection();
			urlParameters.Add("dataId", (id).ToString(string.Empty, CultureInfo.InvariantCulture));
			urlParameters.Add("ReturnUrl", View.Page.Url);

			AddTargetPageUrlParameters(urlParameters);

			string targetUrl = UrlBuilder.BuildUrl(this.TargetPageUrl, urlParameters);
			// Passing false to Response.Redirect does not end the response, so Finish goes on and
			// returns normally.
			View.Context.Response.Redirect(targetUrl, false);
		}

		protected abstract TDataItem ExtractDataItem(GridViewRowDataItem rowDataItem);

		protected abstract void WriteLoadingResultMessage();
	}
}
