using System;
using System.Collections.Generic;
using System.Web;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Utils;

namespace Daldalio.Adaxes.Web.Common
{
	/// <summary>
	/// Represents the basic Presenter class which is part of
	/// the Model-View-Presenter pattern.
	/// </summary>
	/// <typeparam name="T">The type of the class which implements the <see cref="Web.Common.IView"/> interface.</typeparam>
	public abstract class Presenter<T> : IPresenter where T : IView
	{
		#region Constructor

		/// <summary>
		/// Initializes a new instance of the <see cref="T:Presenter"/> class.
		/// </summary>
		/// <param name="view">The view.</param>
		protected Presenter(T view)
		{
			if (view == null)
			{
				throw new ArgumentNullException("view");
			}
			this.view = view;
		}

		#endregion Constructor

		#region IPresenter Members

		bool IPresenter.RequiredControlState
		{
			get { return RequiredControlState; }
		}

		IView IPresenter.View
		{
			get { return View; }
		}

		void IPresenter.LoadControlState(object state)
		{
			LoadControlState(state);
		}

		object IPresenter.SaveControlState()
		{
			return SaveControlState();
		}

		#endregion IPresenter Members

		#region Properties

		/// <summary>
		/// Gets a value indicating whether this <see cref="Presenter&lt;T&gt;"/> requires to save control state.
		/// </summary>
		/// <value>
		/// 	<c>true</c> if required control state otherwise, <c>false</c>.
		/// </value>
		protected virtual bool RequiredControlState { get { return false; } }

		/// <summary>
		/// Gets the view.
		/// </summary>
		protected T View { get { return view; } }

		#endregion Properties

		#region Methods

		/// <summary>
		/// Displays the results of the operation(s) performed.
		/// </summary>
		/// <param name="operationResults">The operation results.</param>
		protected void DisplayResults(IList<OperationResult> operationResults)
		{
			DisplayResults(operationResults, null, true);
		}

		/// <summary>
		/// Displays the results of the operation(s) performed.
		/// </summary>
		/// <param name="operationResults">The operation results.</param>
		/// <param name="substituteSuccessResultsMessage">The message to replace success operations. If null provided the success messages will be displayed.</param>
		protected void DisplayResults(IList<OperationResult> operationResults, string substituteSuccessResultsMessage)
		{
			DisplayResults(operationResults, substituteSuccessResultsMessage, true);
		}

		/// <summary>
		/// Displays the results of the operation(s) performed.
		/// </summary>
		/// <param name="operationResults">The operation results.</param>
		/// <param name="substituteSuccessResults">if set to <c>true</c> and all the operations were successful displays one message for all of them instead of each of them.</param>
		protected void DisplayResults(IList<OperationResult> operationResults, bool substituteSuccessResults)
		{
			DisplayResults(operationResults, null, substituteSuccessResults);
		}

		/// <summary>
		/// Displays the results of the operation(s) performed.
		/// </summary>
		/// <param name="operationResults">The operation results.</param>
		/// <param name="substituteSuccessResultsMessage">The message to replace success operations. If null provided the success messages will be displayed.</param>
		/// <param name="substituteSuccessResults">if set to <c>true</c> and all the operations were successful displays one message for all of them instead of each of them.</param>
		protected void DisplayResults(IList<OperationResult> operationResults, string substituteSuccessResultsMessage, bool substituteSuccessResults)
		{
			if (operationResults == null)
			{
				throw new ArgumentNullException("operationResults");
			}
			// An empty list displays nothing.
			if (operationResults.Count == 0)
			{
				return;
			}

			// A single result is shown as it is, and the substituteSuccessResults flag has no
			// effect here. The substitute message replaces its text only when it succeeded.
			if (operationResults.Count == 1)
			{
				if (!String.IsNullOrEmpty(substituteSuccessResultsMessage) &&
					operationResults[0].ResultType == OperationResultType.Success)
				{
					// This overwrites the message on the caller's own result object.
					operationResults[0].ResultMessage = substituteSuccessResultsMessage;
				}
				View.Page.DisplayResult(operationResults[0]);
				return;
			}

			// One failure, or one success carrying inner messages, disables the single combined
			// message. For example, three successes where one has an inner message still go to the
			// batch display.
			foreach (OperationResult result in operationResults)
			{
				if (result.ResultType != OperationResultType.Success || result.InnerMessages.Count > 0)
				{
					substituteSuccessResults = false;
					break;
				}
			}

			if (substituteSuccessResults)
			{
				// The result is created with a null message. It keeps that default unless a
				// substitute message is given.
				OperationResult result =
					OperationResult.CreateSuccessOperationResult(null);
				if (!String.IsNullOrEmpty(substituteSuccessResultsMessage))
				{
					result.ResultMessage = substituteSuccessResultsMessage;
				}
				View.Page.DisplayResult(result);
				return;
			}

			// For mixed results the substitute message applies only when the batch as a whole
			// reports success.
			BatchOperationResult batchOperationResult = new BatchOperationResult(operationResults);
			if (!String.IsNullOrEmpty(substituteSuccessResultsMessage) &&
				batchOperationResult.ResultType == OperationResultType.Success)
			{
				batchOperationResult.Result = substituteSuccessResultsMessage;
			}
			View.Page.DisplayResult(batchOperationResult);
		}

		/// <summary>
		/// Loads state information saved by the <see cref="SaveControlState"/> method.
		/// </summary>
		/// <param name="state">An object that represents the control state to load.</param>
		protected virtual void LoadControlState(object state) { }

		/// <summary>
		/// Saves the state of the control to the appropriate state object.
		/// </summary>
		/// <returns>
		/// The state of the control to be saved.
		/// </returns>
		protected virtual object SaveControlState() { return null; }

		/// <summary>
		/// Redirects the current page to the originating page.
		/// The URL of the originating page is retrieved from one of these sources (with descending priority):
		/// <list type="number">
		/// <item>Return URL that was specified when page was requested.</item>
		/// <item>Referrer URL from the http header.</item>
		/// <item>Predetermined URL of the Default.aspx page.</item>
		/// </list>
		/// </summary>
		/// <exception cref="ThreadAbortException">Occurs in all cases to terminate page processing. Silently catched in <see cref="PageBase"/>.</exception>
		protected void RedirectToOriginalPage()
		{
			string returnUrl = GetOriginalPageUrl();
			// Response.Redirect(string) ends the response by throwing ThreadAbortException, so
			// nothing after this call runs.
			View.Context.Response.Redirect(returnUrl);
		}

		/// <summary>
		/// Redirects the current page to the originating page.
		/// The URL of the originating page is retrieved from one of these sources (with descending priority):
		/// <list type="number">
		/// <item>Return URL that was specified when page was requested.</item>
		/// <item>Referrer URL from the http header.</item>
		/// <item>Specified default URL of the Default.aspx page.</item>
		/// </list>
		/// </summary>
		/// <param name="defaultUrl">The URL of the default Default.aspx page.</param>
		/// <exception cref="ThreadAbortException">Occurs in all cases to terminate page processing. Silently catched in <see cref="PageBase"/>.</exception>
		protected void RedirectToOriginalPage(string defaultUrl)
		{
			string returnUrl = GetOriginalPageUrl(defaultUrl, null);
			View.Context.Response.Redirect(returnUrl);
		}

		/// <summary>
		/// Redirects the current page to the originating page.
		/// The URL of the originating page is retrieved from one of these sources (with descending priority):
		/// <list type="number">
		/// <item>Return URL that was specified when page was requested.</item>
		/// <item>Referrer URL from the http header.</item>
		/// <item>Predetermined URL of the Default.aspx page.</item>
		/// </list>
		/// Also, a single query parameter may be specified by its name and value.
		/// This parameter will be updated if it is already present in the final query string.
		/// </summary>
		/// <param name="updatedParamName">Name of the updated param.</param>
		/// <param name="updatedParamValue">The updated param value.</param>
		/// <exception cref="ThreadAbortException">Occurs in all cases to terminate page processing. Silently catched in <see cref="PageBase"/>.</exception>
		protected void RedirectToOriginalPage(string updatedParamName, string updatedParamValue)
		{
			// The name must be non-empty, but the value may be null.
			ExceptionHelper.ThrowIfNullOrEmpty(updatedParamName, "updatedParamName");

			System.Collections.Specialized.NameValueCollection updatedParams =
				new System.Collections.Specialized.NameValueCollection(1);
			updatedParams.Add(updatedParamName, updatedParamValue);

			RedirectToOriginalPage(updatedParams);
		}

		/// <summary>
		/// Redirects the current page to the originating page.
		/// The URL of the originating page is retrieved from one of these sources (with descending priority):
		/// <list type="number">
		/// <item>Return URL that was specified when page was requested.</item>
		/// <item>Referrer URL from the http header.</item>
		/// <item>Predetermined URL of the Default.aspx page.</item>
		/// </list>
		/// Also, single or multiple query parameters with their respective values can be specified.
		/// These parameters will be updated if they are already present in the final query string.
		/// </summary>
		/// <param name="updatedParams">The updated params.</param>
		/// <exception cref="ThreadAbortException">Occurs in all cases to terminate page processing. Silently catched in <see cref="PageBase"/>.</exception>
		protected void RedirectToOriginalPage(System.Collections.Specialized.NameValueCollection updatedParams)
		{
			string returnUrl = GetOriginalPageUrl(updatedParams);
			View.Context.Response.Redirect(returnUrl);
		}

		/// <summary>
		/// Gets the absolute URL of the originating page.
		/// The URL of the originating page is retrieved from one of these sources (with descending priority):
		/// <list type="number">
		/// <item>Return URL that was specified when page was requested.</item>
		/// <item>Referrer URL from the http header.</item>
		/// <item>Predetermined URL of the Default.aspx page.</item>
		/// </list>
		/// </summary>
		/// <returns>The absolute URL of the Default.aspx page.</returns>
		protected string GetOriginalPageUrl()
		{
			return GetOriginalPageUrl(null);
		}

		/// <summary>
		/// Gets the absolute URL of the originating page.
		/// The URL of the originating page is retrieved from one of these sources (with descending priority):
		/// <list type="number">
		/// <item>Return URL that was specified when page was requested.</item>
		/// <item>Referrer URL from the http header.</item>
		/// <item>Predetermined URL of the Default.aspx page.</item>
		/// </list>
		/// Also, single or multiple query parameters with their respective values can be specified.
		/// If any of these parameters is present in the final return URL it will be updated with the 
		/// specified corresponding <paramref name="updatedParams"/> value.
		/// </summary>
		/// <param name="updatedParams">The updated params.</param>
		/// <returns>The absolute URL of the Default.aspx page.</returns>
		protected string GetOriginalPageUrl(System.Collections.Specialized.NameValueCollection updatedParams)
		{
			// Without an explicit default, the fallback is the application's Default.aspx.
			return GetOriginalPageUrl("~/Default.aspx", updatedParams);
		}

		/// <summary>
		/// Gets the absolute URL of the originating page.
		/// The URL of the originating page is retrieved from one of these sources (with descending priority):
		/// <list type="number">
		/// <item>Return URL that was specified when page was requested.</item>
		/// <item>Referrer URL from the http header.</item>
		/// <item>Specified default URL of the Default.aspx page.</item>
		/// </list>
		/// Also, single or multiple query parameters with their respective values can be specified.
		/// If any of these parameters is present in the final return URL it will be updated with the 
		/// specified corresponding <paramref name="updatedParams"/> value.
		/// </summary>
		/// <param name="defaultUrl">The URL of the default Default.aspx page.</param>
		/// <param name="updatedParams">The updated params.</param>
		/// <returns>The absolute URL of the Default.aspx page.</returns>
		protected string GetOriginalPageUrl(string defaultUrl, System.Collections.Specialized.NameValueCollection updatedParams)
		{
			// PageUrl picks the return URL, then the referrer, then defaultUrl.
			string returnUrl = PageUrl.GetReturnUrl(defaultUrl, View.Context);
			if (updatedParams != null && updatedParams.Count > 0)
			{
				// Only parameters already in the query are replaced, and new ones are never added.
				// A URL without '?' is returned unchanged. For example, "Page.aspx?path=a&x=1"
				// with path=b and y=2 becomes "Page.aspx?path=b&x=1".
				int queryPos = returnUrl.IndexOf('?');
				if (queryPos >= 0)
				{
					string query = returnUrl.Substring(queryPos);
					System.Collections.Specialized.NameValueCollection qs = HttpUtility.ParseQueryString(query);
					foreach (string key in updatedParams.AllKeys)
					{
						if (qs.Get(key) != null)
						{
							qs[key] = updatedParams[key];
						}
					}

					// The query is rebuilt from the parsed collection, so its encoding and order
					// follow UrlBuilder rather than the original text.
					returnUrl = UrlBuilder.BuildUrl(returnUrl.Substring(0, queryPos), qs);
				}
			}
			return returnUrl;
		}

		#endregion Methods

		#region Fields

		private T view;

		#endregion Fields
	}
}
