/*
 * Collects one data item per selected grid row and, once all rows are processed, passes the items
 * to another page. Prepare creates the list, so it must run before ProcessRow and Finish. Each row
 * goes through ExtractDataItem, and rows for which it returns null are skipped. Finish writes the
 * loading message before the base finish step and redirects only when at least one item was
 * collected. RedirectToTargetPage stores the list under a GUID, then passes that id, the return
 * URL and any subclass parameters in the target URL.
 */
namespace Daldalio.Adaxes.Web.Common.Controls
{
	using System;
	using System.Collections.Generic;
	using Daldalio.Adaxes.Web.Resources;
	using Daldalio.Adaxes.Web.Utils;

	public abstract class CrossPageDataOperationExecutor<TDataItem> : GridViewSelectedRowOperationExecutor 
		where TDataItem : class
	{
		private List<TDataItem> dataItems;

		public override bool ContinueIfOperationLeft
		{
			get
			{
				// Returning false tells the caller not to go on with the remaining work, because
				// the operation continues on the target page.
				return false;
			}
		}

		public override string StatusMessage
		{
			get { return CommonStrings.LoadingSelectedObjects; }
		}

		protected abstract string TargetPageUrl { get; }

		public override void Prepare(IGridView gridView)
		{
			base.Prepare(gridView);
			this.dataItems = new List<TDataItem>();
		}

		public override void ProcessRow(GridViewRowDataItem rowDataItem)
		{
			if (rowDataItem == null)
			{
				throw new ArgumentNullException("rowDataItem");
			}

			TDataItem dataItem = this.ExtractDataItem(rowDataItem);

			if (dataItem != null)
			{
				this.dataItems.Add(dataItem);
			}
		}

		public override object Finish()
		{
			this.WriteLoadingResultMessage();
			base.Finish();

			if (this.dataItems.Count != 0)
			{
				this.RedirectToTargetPage();
			}

			// Null is returned whether or not a redirect was issued.
			return null;
		}

		protected abstract TDataItem ExtractDataItem(GridViewRowDataItem rowDataItem);

		protected IList<TDataItem> DataItems
		{
			get
			{
				return this.dataItems;
			}
		}

		protected virtual void AddTargetPageUrlParameters(IDictionary<string, string> urlParameters)
		{
		}

		protected virtual void RedirectToTargetPage()
		{
			Guid dataId = CrossPageDataManager.Instance.SetData(this.dataItems);
			Dictionary<string, string> urlParameters = new Dictionary<string, string>();
			urlParameters.Add("dataId", dataId.ToString(String.Empty, System.Globalization.CultureInfo.InvariantCulture));
			urlParameters.Add("ReturnUrl", View.Page.Url);

			this.AddTargetPageUrlParameters(urlParameters);

			// Passing false does not end the current response, so the code after the redirect
			// still runs.
			View.Context.Response.Redirect(UrlBuilder.BuildUrl(this.TargetPageUrl, urlParameters), false);
		}

		protected abstract void WriteLoadingResultMessage();
	}
}
