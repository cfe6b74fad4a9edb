/*
 * Reads a home page action id from the query string, looks the action up, and either shows an
 * error and redirects to the default page, or titles the page after the action and loads that
 * action's user control into the view. The presenter hooks the view's Init event in its
 * constructor. Inside that handler it registers itself as a query-string state client and then
 * calls GetAction, which depends on actionId having been filled by LoadQueryStringState.
 */
using System;
using System.Collections.Specialized;
using System.Globalization;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Resources;

namespace Daldalio.Adaxes.Web.Home.Pages
{
	public class HomeActionPagePresenter : AuthenticatedUserPresenter<IHomeActionPage>, IQueryStringStateClient
	{
		#region Private fields

		/// <summary>
		/// Stays null until the query string holds a parseable Guid; a null value sends View_Init
		/// down the error path with ErrorActionIdInvalid.
		/// </summary>
		private Nullable<Guid> actionId = null;

		#endregion

		#region Constructor

		public HomeActionPagePresenter(IHomeActionPage view)
			: base(view)
		{
			this.View.Init += new EventHandler(View_Init);
		}

		#endregion

		#region IQueryStringStateClient Members

		public string QueryStringControlKey
		{
			get { return null; }
		}

		public void LoadQueryStringState(NameValueCollection state, bool forAsyncNavigating)
		{
			if (state == null)
				throw new ArgumentNullException("state");

			string idString = state["id"];
			if (!string.IsNullOrEmpty(idString))
			{
				try
				{
					// A malformed value such as "abc" makes the Guid constructor throw
					// FormatException, which is swallowed, so actionId keeps its previous value.
					this.actionId = new Nullable<Guid>(new Guid(idString));
				}
				catch (FormatException) { }
			}
		}

		public void SaveQueryStringState(NameValueCollection state, bool forAsyncNavigating)
		{
			if (state == null)
				throw new ArgumentNullException("state");

			if (this.actionId.HasValue)
			{
				// The empty format string makes Guid use its default hyphenated form, and the
				// invariant culture keeps the written id identical for every request culture.
				state.Add("id", this.actionId.Value.ToString(string.Empty, CultureInfo.InvariantCulture));
			}
		}

		#endregion

		#region Private members

		/// <summary>
		/// Returns the action, or null with errorMessage set, for three failures: no id, an
		/// ArgumentException from the manager, or an InvalidHomeAction result.
		/// </summary>
		private HomeAction GetAction(out string errorMessage)
		{
			errorMessage = null;

			if (!this.actionId.HasValue)
			{
				errorMessage = Strings.ErrorActionIdInvalid;
				return null;
			}

			HomeAction action;
			try
			{
				action = HomeActionManager.GetInstance(this.View.Context).GetAction(this.actionId.Value);
			}
			catch (ArgumentException e)
			{
				errorMessage = e.Message;
				return null;
			}

			// The manager can hand back an InvalidHomeAction that carries its own error text; it
			// is reported like a lookup failure instead of being rendered.
			InvalidHomeAction invalidAction = action as InvalidHomeAction;
			if (invalidAction != null)
			{
				errorMessage = invalidAction.ErrorMessage;
				return null;
			}

			return action;
		}

		#endregion

		#region Event handlers

		private void View_Init(object sender, EventArgs e)
		{
			this.View.Page.RegisterRequiresQueryStringState(this);

			string errorMessage;
			HomeAction action = this.GetAction(out errorMessage);
			if (null == action)
			{
				OperationResult operationResult =
					new OperationResult(errorMessage, OperationResultType.Error);
				this.View.Page.DisplayResult(operationResult);
				// DisplayResult runs before the redirect so the error is queued for display; the
				// return keeps the title and control code from running without an action.
				this.View.Context.Response.Redirect("~/Default.aspx");
				return;
			}

			this.View.Title = string.Format(
				CultureInfo.CurrentCulture,
				Strings.TitleTemplate,
				action.Name);
			this.View.NavigationPanelName = action.Name;

			// The control at ControlPath must implement IHomeActionControl, or this cast throws
			// InvalidCastException.
			UserControls.IHomeActionControl control = (UserControls.IHomeActionControl)this.View.LoadControl(action.ControlPath);
			control.Action = action;
			this.View.AddControl(control);
		}

		#endregion
	}
}
