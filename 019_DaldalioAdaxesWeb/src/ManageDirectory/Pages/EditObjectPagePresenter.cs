/*
 * Drives the edit-object page. The base loads the editor control configured for the object's type.
 * This presenter then fetches the properties the editor declares, titles the page with the
 * object's name, and sends the user back to the original page after any edit that did not end in
 * an error. When no object is bound, the title shows an unavailable message instead.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Daldalio.Adaxes.Web.Configuration;
using Daldalio.Adaxes.Web.Configuration.ManageDirectory;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.ManageDirectory.UserControls;
using Daldalio.Adaxes.Web.Resources;
using SR = System.StringComparer;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Interop.Adsi;

namespace Daldalio.Adaxes.Web.ManageDirectory.Pages
{
	public class EditObjectPagePresenter : DirectoryObjectControlPagePresenter<IDirectoryObjectControlPage>
	{
		public EditObjectPagePresenter(IDirectoryObjectControlPage view)
			: base(view)
		{
		}

		protected override string MainControlDefaultPath
		{
			get { return "~/ManageDirectory/UserControls/PlainDirectoryObjectEditor.ascx"; }
		}

		protected override void LoadView()
		{
			base.LoadView();

			if (View.CurrentObjectInfo == null)
			{
				var pageTitle = String.Format(CultureInfo.CurrentCulture, Strings.TitleTemplate,
					Strings.ObjectUnavailable);

				// attention! contract does not guarantee control characters clearing 
				View.Title = FormattedMessageUtils.EnsureAccuracy(pageTitle);
			}
			else
			{
				View.Title = String.Format(CultureInfo.CurrentCulture, Strings.TitleTemplate,
					View.CurrentObjectInfo.Name);
				var objectEditor = (IDirectoryObjectEditor) View.MainControl;
				if (objectEditor != null)
				{
					// The editor can exist here because base.LoadView ran LoadMainControl for the
					// bound object. The null check covers a configuration lookup that failed and
					// loaded nothing.
					objectEditor.OperationPerformed += ObjectEditor_OperationPerformed;
					objectEditor.CancelUrl = GetOriginalPageUrl();
				}
			}
		}

		protected override void LoadMainControl()
		{
			base.LoadMainControl();
			if (View.MainControl != null)
			{
				// The set ignores case, so property names that differ only in case are requested
				// once.
				var propertyNamesRequired = new HashSet<string>(SR.OrdinalIgnoreCase);
				View.MainControl.AddRequiredProperties(propertyNamesRequired);
				View.MainControl.TargetObject.FetchProperties(propertyNamesRequired);
			}
		}

		protected override DirectoryObjectControlElement GetMainControlConfigurationElement(
			DirectoryObjectTypeElement typeElement)
		{
			if (typeElement == null)
				throw new ArgumentNullException("typeElement");

			if (typeElement.ObjectEditor == null || !typeElement.ObjectEditor.ElementInformation.IsPresent)
			{
				var message = String.Format(CultureInfo.CurrentCulture, Strings.NotEditorForObjectTypeTemplate,
					typeElement.Name);
				throw new InvalidOperationException(message);
			}

			return typeElement.ObjectEditor;
		}

		private void ObjectEditor_OperationPerformed(object sender, DirectoryObjectOperationPerformedEventArgs args)
		{
			// Error results keep the user on the page. Otherwise the redirect passes the ADsPath
			// read through the edited object's ADSI interface as the path parameter.
			if (args.OperationResult.ResultType != OperationResultType.Error)
			{
				RedirectToOriginalPage("path",
					((IADs) args.TargetObjectInfo.AdmObject).ADsPath);
			}
		}
	}
}
