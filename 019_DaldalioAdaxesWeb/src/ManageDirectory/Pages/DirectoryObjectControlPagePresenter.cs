/*
 * Base for pages that show one directory object through a configurable user control. Once the
 * object is bound, LoadView loads the control whose path comes from the configuration element the
 * subclass picks, falling back to the subclass's default path. The control then receives the
 * object and its configuration. A binding failure for an object that does not exist swaps in a
 * placeholder control without any message, and every other binding failure is reported as an
 * unavailable object.
 */
using System;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Configuration;
using Daldalio.Adaxes.Web.Configuration.ManageDirectory;
using Daldalio.Adaxes.Web.ManageDirectory.UserControls;
using Daldalio.Adaxes.Web.Resources;

namespace Daldalio.Adaxes.Web.ManageDirectory.Pages
{
	public abstract class DirectoryObjectControlPagePresenter<T> : DirectoryObjectPagePresenter<T>
		where T : IDirectoryObjectControlPage
	{
		internal const string UnavailableViewerPath =
			"~/ManageDirectory/UserControls/NonExistentObjectControl.ascx";

		protected abstract string MainControlDefaultPath { get; }

		protected abstract DirectoryObjectControlElement GetMainControlConfigurationElement(
			DirectoryObjectTypeElement typeElement);

		protected DirectoryObjectControlPagePresenter(T view)
			: base(view)
		{
		}

		protected override void OnErrorCurrentObjectBinding(Exception exception)
		{
			if (exception == null)
				throw new ArgumentNullException("exception");

			var comException = exception as COMException;
			if (comException != null &&
				comException.ErrorCode == ComHresult.FromWin32(Win32ErrorCode.ERROR_DS_NO_SUCH_OBJECT))
			{
				var objViewer = View.LoadControl(UnavailableViewerPath);
				View.MainControl = (IDirectoryObjectControl) objViewer;
				// do not inform user in this case — it has special business
			}
			else
			{
				var message = new OperationResult(Strings.ErrorObjectNotAvailable, OperationResultType.Error);
				message.InnerMessages.Add(new Message(exception));
				View.DisplayResult(message);
			}
		}

		protected override void LoadView()
		{
			base.LoadView();
			if (View.CurrentObjectInfo != null)
			{
				LoadMainControl();
			}
		}

		protected virtual void LoadMainControl()
		{
			DirectoryObjectControlElement viewerConfig;
			DirectoryObjectTypeElementFacade typeFacade;
			try
			{
				var mainControlObjectTypeElement = GetMainControlObjectTypeElement();
				typeFacade = new DirectoryObjectTypeElementFacade(mainControlObjectTypeElement);
				// Both lookups sit inside the try, so an InvalidOperationException from a
				// subclass, such as a missing viewer, editor or creator element, is displayed and
				// the method returns without assigning a main control.
				viewerConfig = GetMainControlConfigurationElement();
			}
			catch (InvalidOperationException exception)
			{
				var message = OperationResult.CreateErrorOperationResult(exception, null);
				View.DisplayResult(message);
				return;
			}

			var controlVirtualPath = viewerConfig.ControlPath;
			// An empty ControlPath in the configuration means the subclass's default control is
			// used.
			if (String.IsNullOrEmpty(controlVirtualPath))
			{
				controlVirtualPath = MainControlDefaultPath;
			}
			var objectControl = (IDirectoryObjectControl) View.LoadControl(controlVirtualPath);
			// The control is placed on the view before it receives its target object and
			// configuration.
			View.MainControl = objectControl;

			objectControl.TargetObject = View.CurrentObjectInfo;
			objectControl.Configure(viewerConfig, typeFacade);
		}

		protected virtual DirectoryObjectTypeElement GetMainControlObjectTypeElement()
		{
			var objectType = View.CurrentObjectInfo.ObjectType;
			var objectTypes = WebInterfaceSection.ReadOnlyInstance.ManageActiveDirectorySettings.ObjectTypes;
			var typeElement = objectTypes.GetObjectTypeElement(objectType, true);
			return typeElement;
		}

		protected virtual DirectoryObjectControlElement GetMainControlConfigurationElement()
		{
			// Resolves the type element again and lets the subclass pick the control element from
			// it. Subclasses may override this to take the element from another source.
			var typeElement = GetMainControlObjectTypeElement();
			return GetMainControlConfigurationElement(typeElement);
		}
	}
}
