using System;
using System.Text;
using System.DirectoryServices.Protocols;

namespace Daldalio.Adaxes.Adsi.Search
{
	/// <summary>
	/// Server source that adds attribute scope and VLV controls to requests and keeps the VLV
	/// context between pages.
	/// </summary>
	internal class DirectoryServerSource : DirectoryServerSourceBase, IVlvSearchCapability, IAttributeScopeSearchCapability
	{
		private AdmDirectoryVirtualListView virtualListView;
		private string attributeScopeQuery;

		public DirectoryServerSource(ClientContext clientContext, IDirectoryRequestErrorHandler errorHandler)
			: base(clientContext, errorHandler)
		{
		}

		#region IAttributeScopeSearchCapability Members

		public string AttributeScopeQuery
		{
			get { return attributeScopeQuery; }
			set { this.attributeScopeQuery = value; }
		}

		#endregion

		#region IVlvSearchCapability Members

		public AdmDirectoryVirtualListView VirtualListView
		{
			get { return this.virtualListView; }
			set { this.virtualListView = value; }
		}

		#endregion

		// IDirectoryRequestErrorHandler {
		public override DirectoryRequest HandleError(DirectoryRequest errorRequest, DirectoryException exception)
		{
			DirectoryRequest anotherAttempt = base.HandleError(errorRequest, exception);

			// some DCs don't support VLV controls, discard the context, retry the search,
			// but DC doesn't discard the context id
			// http://support.microsoft.com/default.aspx?scid=kb;EN-US;822268
			if(this.virtualListView != null)
			{
				DirectoryOperationException opEx = exception as DirectoryOperationException;
				// Only a critical-extension failure on a request that carried a non-empty VLV
				// context is retried; the context is cleared on both the control and the view so
				// the retry starts a new one.
				if(opEx != null && opEx.Response.ResultCode == ResultCode.UnavailableCriticalExtension)
				{
					// Prefers the base handler's retry request so its changes are kept.
					DirectoryRequest request = anotherAttempt != null ? anotherAttempt : errorRequest;
					foreach(DirectoryControl control in request.Controls)
					{
						VlvRequestControl vlvRequest = control as VlvRequestControl;
						if(vlvRequest != null)
						{
							byte[] contextId = vlvRequest.ContextId;
							if(contextId != null && contextId.Length > 0)
							{
								vlvRequest.ContextId = null;
								this.virtualListView.SetContext(null);
								// retry the search without the VLV context
								return request;
							}
						}
					}
				}
			}

			return anotherAttempt;
		}
		// }

		// DirectoryServerSourceBase members {
		protected override SearchRequest BuildSearchRequest(DirectoryServerSourceBase.FetchSearchResultContext context)
		{
			SearchRequest request = base.BuildSearchRequest(context);
			
			// Request searching using specific attribute scope
			if(!String.IsNullOrEmpty(AttributeScopeQuery))
			{
				// add ASQ control to use attribute scope queries, non-critical  
				AsqRequestControl asqControl = new AsqRequestControl(AttributeScopeQuery);
				AttachControlToRequest(request, asqControl);
			}

			// Request VLSV
			if(this.virtualListView != null)
			{
				VlvRequestControl vlvControl = new VlvRequestControl(
					this.virtualListView.BeforeCount, this.virtualListView.AfterCount, this.virtualListView.Offset);
				// Passing the previous total and context lets the server continue the same list
				// instead of rebuilding it.
				vlvControl.EstimateCount = this.virtualListView.ApproximateTotal;
				if(!String.IsNullOrEmpty(this.virtualListView.Target))
				{
					vlvControl.Target = Encoding.UTF8.GetBytes(this.virtualListView.Target);
				}
				vlvControl.ContextId = this.virtualListView.GetContext();
				AttachControlToRequest(request, vlvControl);
			}

			return request;
		}

		protected override void ProcessSearchResponse(SearchResponse response, DirectoryServerSourceBase.FetchSearchResultContext context)
		{
			base.ProcessSearchResponse(response, context);

			// find VLV context id
			foreach(DirectoryControl control in response.Controls)
			{
				VlvResponseControl vlvReturn = control as VlvResponseControl;
				if(vlvReturn != null)
				{
					// server callback returned from this method is not available in ResultVirtualListView property,
					// thus we need to put a new ResultVirtualListView value here
					context.ResultBuilder.ResultVirtualListView = new AdmDirectoryVirtualListView(vlvReturn.ContextId);
					// ContentCount and TargetPosition map to the view's total and offset; only the
					// first VLV control is used.
					context.ResultBuilder.ResultVirtualListView.ApproximateTotal = vlvReturn.ContentCount;
					context.ResultBuilder.ResultVirtualListView.Offset = vlvReturn.TargetPosition;
					break;
				}
			}
		}

		protected override bool IsConnectionPinRequired(SearchFetchingResultBuilder resultBuilder)
		{
			if(base.IsConnectionPinRequired(resultBuilder))
			{
				return true;
			}

			// Return VLV variables to the virtual list view
			if(resultBuilder.ResultVirtualListView != null)
			{
				return true;
			}

			return false;
		}
		// }
	}
}
