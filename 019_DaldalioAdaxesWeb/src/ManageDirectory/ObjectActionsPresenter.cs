/*
 * Drives the action bar for a single directory object. Load turns the object's allowed-operations
 * info into enabled flags on the view. Rename, Move, Delete, AddToBasket and Export each run one
 * operation and report it through the view. COM errors are caught and shown as an OperationResult
 * rather than thrown. After most operations the view is sent to the path the helper returned, so
 * the object is shown again.
 */
using System;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Schema;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Web.Directory;
using Daldalio.Adaxes.Web.Export;
using Daldalio.Adaxes.Web.Resources;
using Daldalio.Adaxes.Web.Utils;
using AdsiConvert=Daldalio.Adaxes.Adsi.Utils.AdsiConvert;

using OperationResult = Daldalio.Adaxes.Web.Common.OperationResult;
using OperationResultType = Daldalio.Adaxes.Web.Common.OperationResultType;

namespace Daldalio.Adaxes.Web.ManageDirectory
{
	public class ObjectActionsPresenter : PresenterBase<IObjectActionsControl>
	{
		public ObjectActionsPresenter(IObjectActionsControl view)
			: base(view)
		{
		}

		/// <summary>
		/// Adds the snapshot properties this presenter reads: objectGuid for AddToBasket and mail
		/// for the view's mail address.
		/// </summary>
		public static void AddPropertiesToLoad(UniqueItemCollection<string> propertiesToLoad)
		{
			if (propertiesToLoad == null)
			{
				throw new ArgumentNullException("propertiesToLoad");
			}
			
			propertiesToLoad.Add("objectClass");
			propertiesToLoad.Add("objectGuid");
			propertiesToLoad.Add("mail");
		}

		public override void Load()
		{
			try
			{
				base.Load();

				// A COMException from base.Load onward is shown as a result, and any view flags
				// after the failing call are not set by this Load.
				IAdmAllowedOperationsInfo adsObject = (IAdmAllowedOperationsInfo) View.TargetObjectContext.DirectoryObject;
				string[] allowedProperties = (string[]) adsObject.PropertiesAllowedToModify;

				View.EditingEnabled = allowedProperties.Length > 0;
				View.RenamingEnabled = adsObject.CanBeRenamed;
				View.MovingEnabled = adsObject.CanBeMoved;
				// Delete is offered when CanBeDeleted returns true for either argument value.
				View.DeletingEnabled = adsObject.CanBeDeleted(true) || adsObject.CanBeDeleted(false);
				View.MailAddress = AdsiHelper.GetSinglePropertyValue<string>(View.TargetObjectContext.Snapshot.PropertyList, "mail");
				// The favorites trigger needs a directory object for the signed-in user; without
				// one it is disabled.
				View.FavoriteTriggerEnabled = View.ExecutionContext.CurrentUser.AdmObject != null;
			}
			catch(COMException e)
			{
				OperationResult result = new OperationResult(e, null);
				View.DisplayResult(result);
			}
		}

		public void Rename(string newName)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(newName, "newName");

			string resultPath;
			OperationResult result = AdsiHelper.RenameObject(
				View.TargetObjectContext.DirectoryObject,
				newName,
				View.ExecutionContext.CurrentUser.Identity.Credential,
				out resultPath);

			View.DisplayResult(result);
			// DisplayObject runs after DisplayResult even on failure, using whatever path the
			// helper returned.
			View.DisplayObject(resultPath, false);
		}

		public void Move(string newParentPath)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(newParentPath, "newParentPath");

			string resultPath;
			OperationResult result = AdsiHelper.MoveObject(
				View.TargetObjectContext.DirectoryObject,
			    newParentPath,
			    View.ExecutionContext.CurrentUser.Identity.Credential,
			    out resultPath);

			View.DisplayResult(result);
			View.DisplayObject(resultPath, false);
		}

		public void Delete()
		{
			// The parent path is read before the delete, because after a completed delete the view
			// is sent to the parent rather than to the object.
			string objectParent = View.TargetObjectContext.Snapshot.Parent;
			string resultPath;
			OperationResult result = AdsiHelper.DeleteObject(
				View.TargetObjectContext.DirectoryObject, 
				out resultPath);

			View.DisplayResult(result);

			if(result.ResultType == OperationResultType.Completed)
			{
				View.DisplayObject(objectParent, true);
			}
			else
			{
				View.DisplayObject(resultPath, false);	
			}
		}

		public void AddToBasket()
		{
			try
			{
				byte[] guid = AdsiHelper.GetSinglePropertyValue<byte[]>(View.TargetObjectContext.Snapshot.PropertyList, "objectGuid");
				// Without a GUID no basket item can be built. This path returns early and, unlike
				// the others, does not redisplay the object.
				if(guid == null)
				{
					OperationResult resultEmptyGuid = new OperationResult(ManageDirectoryStrings.ErrorAddToBasketObjectId,
						OperationResultType.Error);
					View.DisplayResult(resultEmptyGuid);
					return;
				}

				string name = AdsiHelper.ExtractObjectName(View.TargetObjectContext.Snapshot.AdsPath);

                Profile.BasketItem item = new Profile.BasketItem(guid, name);
				View.ExecutionContext.CurrentUser.UISettings.Basket.Items.Add(item);

				// The basket change is persisted only by this save, and the save's result is what
				// the user sees.
				OperationResult result = View.ExecutionContext.CurrentUser.SaveCurrentUserUISettings();
				View.DisplayResult(result);
			}
			catch(COMException ex)
			{
				IAdmOperationInfo info = null;
				// Operation info can come only from the user's directory object. With none, the
				// result carries just the exception.
				if(View.ExecutionContext.CurrentUser.AdmObject != null)
				{
					info = AdsiHelper.GetLastOperationInfo(View.ExecutionContext.CurrentUser.AdmObject);
				}

				OperationResult result = new OperationResult(ex, info);
				View.DisplayResult(result);
			}
			View.DisplayObject(View.TargetObjectContext.Snapshot.AdsPath, false);
		}

		public void Export(IExportProvider provider)
		{
			if (provider == null)
			{
				throw new ArgumentNullException("provider");
			}

			try
			{
				byte[] report = ExportUtils.Export(
					View.ExecutionContext, provider, new string[] {View.TargetObjectContext.Snapshot.AdsPath},
					(provider.RequiredProperties.Count == 0) ? null : provider.RequiredProperties);

				string fileName = ExportUtils.BuildExportFileName(AdsiHelper.ExtractObjectName(View.TargetObjectContext.Snapshot.AdsPath), provider.Extension);
				View.SendFile(fileName, provider.ContentType, report);
			}
			catch (COMException ex)
			{
				OperationResult result = new OperationResult(ex, null);
				View.DisplayResult(result);
			}
		}
	}
}
