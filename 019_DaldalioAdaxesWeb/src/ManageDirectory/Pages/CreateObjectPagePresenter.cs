/*
 * Drives the create-object page for the type named in the objectType query parameter, with the
 * bound object as the new object's parent. The page title is built from the type's schema display
 * name. The creator element is taken from that type's configuration and must be declared there.
 * After the base loads the creator control, the control receives the type, the parent and a cancel
 * URL. It is then hidden behind an access-denied result when the parent does not allow children of
 * that type.
 */
using System;
using System.Globalization;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Configuration;
using Daldalio.Adaxes.Web.Configuration.ManageDirectory;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.ManageDirectory.UserControls;
using Daldalio.Adaxes.Web.Resources;
using Daldalio.Adaxes.Web.Utils;

namespace Daldalio.Adaxes.Web.ManageDirectory.Pages
{
	public class CreateObjectPagePresenter : DirectoryObjectControlPagePresenter<IDirectoryObjectControlPage>
	{
		public CreateObjectPagePresenter(IDirectoryObjectControlPage view)
			: base(view)
		{
		}

		protected override string BuildPageTitle()
		{
			var typeDisplayName =
				AdsiSchemaHelper.GetObjectClassDisplayName(NearestService.Schema, NewObjectType);
			var makeTitle =
				String.Format(CultureInfo.CurrentCulture, Strings.CreateTemplate, typeDisplayName);
			return String.Format(CultureInfo.CurrentCulture, Strings.TitleTemplate, makeTitle);
		}

		protected override string MainControlDefaultPath
		{
			get { return "~/ManageDirectory/UserControls/PlainDirectoryObjectCreator.ascx"; }
		}

		protected override void LoadMainControl()
		{
			base.LoadMainControl();
			// A null MainControl casts to null, so the setup below is skipped when no control is
			// in place, for example when the base returned early after showing a configuration
			// error.
			var controlCreator = (IDirectoryObjectCreator) View.MainControl;

			if (controlCreator != null)
			{
				controlCreator.NewObjectType = NewObjectType;
				controlCreator.ParentObjectInfo = View.CurrentObjectInfo;
				controlCreator.CancelUrl = GetCancelButtonUrl();
				if (!View.CurrentObjectInfo.AllowedOperationsInfo.CanChildObjectBeCreated(NewObjectType))
				{
					View.MainControl.Visible = false;
					var result = new OperationResult(Strings.AccessDenied, OperationResultType.Error);
					View.Page.DisplayResult(result);
				}
			}
		}

		protected override DirectoryObjectTypeElement GetMainControlObjectTypeElement()
		{
			var objectType = NewObjectType;
			var objectTypes = WebInterfaceSection.ReadOnlyInstance.ManageActiveDirectorySettings.ObjectTypes;
			var typeElement = objectTypes.GetObjectTypeElement(objectType, true);
			return typeElement;
		}

		protected override DirectoryObjectControlElement GetMainControlConfigurationElement(
			DirectoryObjectTypeElement typeElement)
		{
			if (typeElement == null)
				throw new ArgumentNullException("typeElement");

			// IsPresent is false when the element is not declared in the configuration file, so an
			// undeclared creator counts as missing. The exception is caught and displayed by the
			// base LoadMainControl.
			if (typeElement.ObjectCreator == null || !typeElement.ObjectCreator.ElementInformation.IsPresent)
			{
				var message = ExceptionHelper.FormatMessage(Strings.NoCreatorForObjectTypeTemplate, NewObjectType);
				throw new InvalidOperationException(message);
			}

			return typeElement.ObjectCreator;
		}

		private string NewObjectType
		{
			get
			{
				// The query string is read again on every access. A missing or empty value throws,
				// and inside the base LoadMainControl that exception becomes a displayed error.
				var value = View.Context.Request.QueryString["objectType"];
				if (String.IsNullOrEmpty(value))
				{
					throw new InvalidOperationException(Strings.ErrorNewObjectNoType);
				}
				return value;
			}
		}

		private string GetCancelButtonUrl()
		{
			// Without a ReturnUrl, cancelling leads to the view page of the parent container named
			// by its path.
			if (View.Context.Request.QueryString["ReturnUrl"] == null)
			{
				return UrlBuilder.BuildUrl("~/ViewObject.aspx", "path",
					View.CurrentObjectInfo.Path.ToString());
			}
			return GetOriginalPageUrl();
		}
	}
}
