/*
 * Drives the copy-object page. Once the source object is bound, it writes an HTML-encoded title
 * and hands the object to the copy control; otherwise it hides the main panel. A cancel from the
 * control sends the user back to the original page. Before each render, the step label shows the
 * control's current state as a step number that starts at one.
 */
using System;
using System.Globalization;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.ManageDirectory.Controls;
using Daldalio.Adaxes.Web.Resources;
using System.Web;

namespace Daldalio.Adaxes.Web.ManageDirectory.Pages
{
	public class CopyObjectPagePresenter : DirectoryObjectPagePresenter<CopyObjectPagePresenter._ICopyObjectPage>
	{
		public interface _ICopyObjectPage : IDirectoryObjectPage
		{
			IPanel MainPanel { get; }
			ILabel TitleTextLabel { get; }
			ILabel TitleStepLabel { get; }
			ICopyObjectControl CopyObjectControl { get; }
		}

		public CopyObjectPagePresenter(_ICopyObjectPage view)
			: base(view)
		{
			View.PreRender += View_PreRender;
		}

		private void View_PreRender(object sender, EventArgs eventArgs)
		{
			// The state value starts at zero, so state 0 is shown as step 1 and state 2 as step 3.
			var stepNumber = (int)View.CopyObjectControl.CurrentState + 1;
			View.TitleStepLabel.Text =
				String.Format(CultureInfo.CurrentCulture, Strings.StepTemplate, stepNumber);
		}

		protected override string BuildPageTitle()
		{
			if (View.CurrentObjectInfo != null)
			{
				return BuildTitle(View.CurrentObjectInfo);
			}
			return base.BuildPageTitle();
		}

		protected override void InitView()
		{
			base.InitView();
			if (View.CurrentObjectInfo != null)
			{
				View.TitleTextLabel.Text = BuildTitle(View.CurrentObjectInfo);
				View.CopyObjectControl.SourceObjectInfo = View.CurrentObjectInfo;
			}
			else
			{
				View.MainPanel.Visible = false;
			}
			// This is subscribed in both branches, so a cancel is handled even when no object was
			// bound.
			View.CopyObjectControl.Cancelled += CopyObjectControl_Cancelled;
		}

		protected override void OnErrorCurrentObjectBinding(Exception exception)
		{
			base.OnErrorCurrentObjectBinding(exception);
			var result = OperationResult.CreateErrorOperationResult(exception, null);
			View.Page.DisplayResult(result);
		}

		/// <summary>
		/// The name is HTML-encoded before formatting, so a name such as A&amp;B reaches the copy
		/// template as A&amp;amp;B.
		/// </summary>
		private static string BuildTitle(DirectoryObjectInfo objectInfo)
		{
			return String.Format(CultureInfo.CurrentCulture, Strings.CopyTemplate,
				HttpUtility.HtmlEncode(objectInfo.Name));
		}

		private void CopyObjectControl_Cancelled(object sender, EventArgs eventArgs)
		{
			RedirectToOriginalPage();
		}
	}
}
