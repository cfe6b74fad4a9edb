/*
 * Base presenter for home action user controls. It subscribes to the view's Init, Load and
 * PreRender events and forwards them to the virtual InitView, LoadView and PreRenderView. By
 * default, PreRenderView sets the title control from GetTitle (the action name) and copies
 * StepNumber only when one has been set.
 */
using System;
using Daldalio.Adaxes.Web.Common;

namespace Daldalio.Adaxes.Web.Home.UserControls
{
	public abstract class HomeActionControlPresenter<T> : AuthenticatedUserPresenter<T>
		where T : IHomeActionControl
	{
		#region Private fields

		/// <summary>
		/// Null means no step number is pushed, leaving the title control's StepNumber at its own
		/// value.
		/// </summary>
		private Nullable<int> stepNumber = null;

		#endregion

		#region Constructors

		protected HomeActionControlPresenter(T view)
			: base(view)
		{
			((Common.Controls.IControl)this.View).Init += new EventHandler(this.View_Init);
			((Common.Controls.IControl)this.View).Load += new EventHandler(this.View_Load);
			((Common.Controls.IControl)this.View).PreRender += new EventHandler(this.View_PreRender);
		}

		#endregion

		#region Protected members

		protected Nullable<int> StepNumber
		{
			get { return this.stepNumber; }
			set { this.stepNumber = value; }
			}

		protected virtual void InitView()
		{
		}

		protected virtual void LoadView()
		{
		}

		/// <summary>
		/// An override that does not call the base version leaves the title and step number unset.
		/// </summary>
		protected virtual void PreRenderView()
		{
			T view = this.View;
			view.TitleControl.Title = this.GetTitle();
			if (this.StepNumber.HasValue)
				this.View.TitleControl.StepNumber = this.StepNumber;
		}

		protected virtual string GetTitle()
		{
			return View.Action.Name;
		}

		/// <summary>
		/// Cancelling sends the user to the default page, the same target the page presenter uses
		/// on errors.
		/// </summary>
		protected void Cancel()
		{
			View.Context.Response.Redirect("~/Default.aspx");
		}
		#endregion

		#region Event handlers

		private void View_Init(object sender, EventArgs e)
		{
			this.InitView();
		}

		private void View_Load(object sender, EventArgs e)
		{
			this.LoadView();
		}

		private void View_PreRender(object sender, EventArgs e)
		{
			this.PreRenderView();
		}
		#endregion
	}
}
