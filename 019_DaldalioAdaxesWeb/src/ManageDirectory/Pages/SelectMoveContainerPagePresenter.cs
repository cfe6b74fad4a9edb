/*
 * On page init, sets up the container picker used for moving an object. The title comes from the
 * query string or a default, the page title is set to match, and a root builder is made from the
 * object path and the domain query value.
 */
using System;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.Common.Pages;
using Daldalio.Adaxes.Web.Utils;
using Daldalio.Adaxes.Web.Resources;
using System.Web;
using Daldalio.Adaxes.Adsi;

namespace Daldalio.Adaxes.Web.ManageDirectory.Pages
{
	public class SelectMoveContainerPagePresenter :
		AuthenticatedUserPresenter<SelectMoveContainerPagePresenter._ISelectContainerPage>
	{
		public interface _ISelectContainerPage : IPage
		{
			ISelectDirectoryContainerControl SelectContainerControl { get; }
		}

		public SelectMoveContainerPagePresenter(_ISelectContainerPage view)
			: base(view)
		{
			View.Init += View_Init;
		}

		private void View_Init(object sender, EventArgs eventArgs)
		{
			// HtmlEncode of a missing title returns null, which the empty check below replaces
			// with the default.
			View.SelectContainerControl.Title = HttpUtility.HtmlEncode(View.Context.Request.QueryString["title"]);
			if (String.IsNullOrEmpty(View.SelectContainerControl.Title))
			{
				View.SelectContainerControl.Title = Strings.SelectContainer;
			}
			View.Title = View.SelectContainerControl.Title;
			
			AdsPath currentObjectPath = QueryStringUtils.GetAdsPathParameter(View.Context);
			var domain = View.Context.Request.QueryString["domain"];

			var builder = MoveObjectRootBuilder.Create(currentObjectPath, domain, View.Context);
			// The flag is true only on the first load, not on postbacks.
			builder.InitSelectContainerControl(View.SelectContainerControl, !View.Page.IsPostBack);
		}
	}
}
