/*
 * Drives the view-object page. The viewer control's configuration comes from a provider when
 * configProdiderKey is given, and otherwise from the viewer element of the object's type. After
 * the control loads, the properties it declares are fetched. Objects that are approval requests
 * are redirected to the approval page instead.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Configuration.ManageDirectory;
using Daldalio.Adaxes.Web.ManageDirectory.UserControls;
using Daldalio.Adaxes.Web.Resources;
using Daldalio.Adaxes.Web.Utils;
using SR = System.StringComparer;

namespace Daldalio.Adaxes.Web.ManageDirectory.Pages
{
	public class ViewObjectPagePresenter : DirectoryObjectControlPagePresenter<IDirectoryObjectControlPage>
	{
		public ViewObjectPagePresenter(IDirectoryObjectControlPage view)
			: base(view)
		{
		}

		protected override string MainControlDefaultPath
		{
			get { return "~/ManageDirectory/UserControls/PlainDirectoryObjectViewer.ascx"; }
		}

		protected override void InitView()
		{
			base.InitView();

			// The type name check ignores case, and the guid query value is passed through
			// unchanged.
			if (View.CurrentObjectInfo != null
				&& SR.OrdinalIgnoreCase.Equals(View.CurrentObjectInfo.ObjectType, "adm-ApprovalRequest"))
			{
				var redirectUrl = UrlBuilder.BuildUrl("~/ViewApproval.aspx",
					"guid", View.Context.Request.QueryString["guid"]);
				View.Context.Response.Redirect(redirectUrl);
			}
		}

		protected override void LoadMainControl()
		{
			base.LoadMainControl();

			if (View.MainControl != null)
			{
				// The set ignores case, so each property is fetched once whatever the case of its
				// name.
				var propertyNamesRequired = new HashSet<string>(SR.OrdinalIgnoreCase);
				View.MainControl.AddRequiredProperties(propertyNamesRequired);
				View.MainControl.TargetObject.FetchProperties(propertyNamesRequired);
			}
		}

		protected override DirectoryObjectControlElement GetMainControlConfigurationElement()
		{
			var key = View.Context.Request.QueryString["configProdiderKey"];
			// With a provider key, the provider's element replaces the type-based lookup, so the
			// missing-viewer check below is not applied.
			if (!String.IsNullOrEmpty(key))
			{
				var data = View.Context.Request.QueryString["configProdiderData"];
				var provider = ConfigurationElementProvider.CreateProvider(key, data, View.Context);
				return (DirectoryObjectControlElement) provider.GetElement();
			}

			return base.GetMainControlConfigurationElement();
		}

		protected override DirectoryObjectControlElement GetMainControlConfigurationElement(
			DirectoryObjectTypeElement typeElement)
		{
			if (typeElement == null)
				throw new ArgumentNullException("typeElement");

			if (typeElement.ObjectViewer == null || !typeElement.ObjectViewer.ElementInformation.IsPresent)
			{
				var message = String.Format(CultureInfo.CurrentCulture, Strings.NoViewerForTypeTemplate,
					typeElement.Name);
				throw new InvalidOperationException(message);
			}

			return typeElement.ObjectViewer;
		}
	}
}
