/*
 * Base presenter for pages that show one directory object, named by a path on the page. Load binds
 * the object with the current user's credentials. Only when that succeeds does it let the subclass
 * load its main control and then load a snapshot of the properties the page asks for. Each failure
 * shows an error result, or a special view for one specific COM error, and leaves the context
 * null.
 */
using System;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Web.Directory;
using Daldalio.Adaxes.Web.Resources;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Interop.Adsi.Cache;

using OperationResult = Daldalio.Adaxes.Web.Common.OperationResult;
using OperationResultType = Daldalio.Adaxes.Web.Common.OperationResultType;

namespace Daldalio.Adaxes.Web.ManageDirectory
{
	public abstract class DirectoryObjectPagePresenter<T> : SkeletonPresenter<T>
		where T : IDirectoryObjectPage
	{
		protected DirectoryObjectPagePresenter(T view)
			: base(view)
		{
		}
		public override void Load()
		{
			base.Load();

			T page = View;
			// Assigned even when null, so the page's context reflects a failed load.
			page.CurrentObjectContext = CreateDirectoryObjectContext();
			if (View.CurrentObjectContext != null)
			{
				LoadMainControl();
				// The page is asked for its properties only after LoadMainControl has run.
				CreateSnapshot();
			}
		}

		protected abstract void LoadMainControl();

		#region Private Methods
		private DirectoryObjectContext CreateDirectoryObjectContext()
		{
			T page = View;
			if (string.IsNullOrEmpty(page.CurrentObjectPath))
			{
				OperationResult result = new OperationResult(
					ManageDirectoryStrings.ErrorObjectNotFoundPathInvalid,
					OperationResultType.Error);
				page = View;
				page.DisplayResult(result);
				return null;
			}

			AdsPath path = null;
			Exception exc = null;
			try
			{
				path = new AdsPath(View.CurrentObjectPath);
			}
			catch (ArgumentException ex) { exc = ex; }
			catch (FormatException ex) { exc = ex; }
			if (exc != null)
			{
				OperationResult result = new OperationResult(
					ManageDirectoryStrings.ErrorObjectNotFoundPathInvalid,
					OperationResultType.Error);
				result.Messages.Add(new OperationMessage(exc));
				page = View;
				page.DisplayResult(result);
				return null;
			}

			IAdmTop directoryObject;
			try
			{
				directoryObject = AdmObjectFactory.GetObject<IAdmTop>(
					path, View.ExecutionContext.CurrentUser.Identity.Credential,
					ADS_AUTHENTICATION_ENUM.ADS_SECURE_AUTHENTICATION);
			}
			catch (System.Runtime.InteropServices.COMException directoryExc)
			{
				// This one Win32 code loads the page's view for a non-existent object instead of
				// showing an error result.
				if (directoryExc.ErrorCode == ComHresult.FromWin32(8240))
				{
					page = View;
					page.LoadMainControlForNonExistentObject();
					return null;
				}

				OperationResult result = new OperationResult(
					ManageDirectoryStrings.ErrorObjectNotAvailable,
					OperationResultType.Error);
				result.Messages.Add(new OperationMessage(directoryExc));
				View.DisplayResult(result);
				return null;
			}

			return new DirectoryObjectContext(directoryObject);
		}
		private void CreateSnapshot()
		{
			// Names compare case-insensitively, so "mail" and "Mail" are requested and loaded only
			// once.
			UniqueItemCollection<string> propertiesToLoad =
				new UniqueItemCollection<string>(StringComparer.OrdinalIgnoreCase);
			T page = View;
			page.AddPropertiesToLoad(propertiesToLoad);
			View.CurrentObjectContext.CreateSnapshot(propertiesToLoad.ToArray());
		}
		#endregion
	}
}
