/*
 * Drives the action panel shown for one directory object. Load asks the object which operations
 * are allowed and uses those answers and the web interface configuration to show or hide the edit,
 * rename, move, delete, basket, mail, print and favorite controls. The public action methods then
 * run what the user chose and report the outcome through View.Page.DisplayResult. Except for
 * Export and early error returns, they also redirect the browser. AddPropertiesToLoad names the
 * attributes these methods read from View.TargetObjectInfo, so it is meant to be applied to the
 * list loaded for that object.
 */
using System;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Basket;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Configuration;
using Daldalio.Adaxes.Web.Export;
using Daldalio.Adaxes.Web.Resources;
using Daldalio.Adaxes.Web.Utils;
using FileInfo=Daldalio.Adaxes.Web.Utils.FileInfo;

namespace Daldalio.Adaxes.Web.ManageDirectory.UserControls
{
    public class ObjectActionsPresenter : AuthenticatedUserPresenter<IObjectActionsControl>
    {
        public ObjectActionsPresenter(IObjectActionsControl view)
            : base(view)
        {
        }

        /// <summary>
        /// objectGuid feeds the basket and favorites, and mail is checked by the mail panel and
        /// SendMail; a null collection throws ArgumentNullException.
        /// </summary>
        public static void AddPropertiesToLoad(UniqueItemCollection<string> propertiesToLoad)
        {
            if (propertiesToLoad == null)
                throw new ArgumentNullException("propertiesToLoad");

            propertiesToLoad.Add("objectClass");
            propertiesToLoad.Add("objectGuid");

            propertiesToLoad.Add("mail");
        }

        public void Load()
        {
            try
            {
                // Only a COMException is turned into a displayed error; any other failure,
                // including a failed cast, propagates out of Load.
                IAdmAllowedOperationsInfo allowedOperationsInfo = (IAdmAllowedOperationsInfo)View.TargetObjectInfo.AdmObject;

                InitEditPanel(allowedOperationsInfo);
                InitRenamePanel(allowedOperationsInfo);
                View.MovePanelVisible = allowedOperationsInfo.CanBeMoved;
                // The panel shows if CanBeDeleted returns true for either argument value.
                View.DeletePanelVisible = allowedOperationsInfo.CanBeDeleted(true) || allowedOperationsInfo.CanBeDeleted(false);
                InitAddToBasketPanel();
                InitMailPanel();
                // The print link is always set, pointing to PrintObject.aspx with the object's
                // path.
                View.PrintLinkUrl = UrlBuilder.BuildUrl("~/PrintObject.aspx", "path", View.TargetObjectInfo.Path.ToString());
                InitFavoriteStarPanel();
            }
            catch (COMException ex)
            {
                OperationResult result = OperationResult.CreateErrorOperationResult(ex, null);
                View.Page.DisplayResult(result);
            }
        }

        /// <summary>
        /// The outcome is displayed, and the browser is then sent to the current page for
        /// newObjectPath whether or not the rename succeeded.
        /// </summary>
        public void Rename(string newName)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(newName, "newName");

            string newObjectPath;
            OperationResult result = Daldalio.Adaxes.Web.Utils.AdsiHelper.RenameObject(View.TargetObjectInfo.AdmObject, newName, View.Context.CurrentUser.Credential, out newObjectPath);
            View.Page.DisplayResult(result);

            // Redirect to current page with path attribute set to new object's path.
            string redirectUrl = UrlBuilder.BuildUrl(View.Context.Request.AppRelativeCurrentExecutionFilePath, "path", newObjectPath);
            View.Context.Response.Redirect(redirectUrl);
        }

        /// <summary>
        /// Mirrors Rename: the redirect to the current page uses the path MoveObject returned,
        /// regardless of the result.
        /// </summary>
        public void Move(string newParentPath)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(newParentPath, "newParentPath");

            string newObjectPath;
            OperationResult result = Daldalio.Adaxes.Web.Utils.AdsiHelper.MoveObject(View.TargetObjectInfo.AdmObject, newParentPath, View.Context.CurrentUser.Credential, out newObjectPath);
            View.Page.DisplayResult(result);


            // Redirect to current page with path attribute set to new object's path.
            string redirectUrl = UrlBuilder.BuildUrl(View.Context.Request.AppRelativeCurrentExecutionFilePath, "path", newObjectPath);
            View.Context.Response.Redirect(redirectUrl);
        }

        public void Delete()
        {
            // The parent path is captured before DeleteObject runs, so the success redirect can
            // return to the parent.
            string objectParentPath = ((IADs)View.TargetObjectInfo.AdmObject).Parent;

            string unboundPath;
            OperationResult result = Daldalio.Adaxes.Web.Utils.AdsiHelper.DeleteObject(View.TargetObjectInfo.AdmObject, out unboundPath);
            View.Page.DisplayResult(result);


            string redirectUrl;
            // On success the user lands on the parent's view page; on failure the current page is
            // reloaded with the unboundPath that DeleteObject returned.
            if (result.ResultType == OperationResultType.Success)
            {
                // Redirect to ViewObject.aspx with path attribute set to object's parent path.
                redirectUrl = UrlBuilder.BuildUrl("~/ViewObject.aspx", "path", objectParentPath);
                View.Context.Response.Redirect(redirectUrl);
            }
            else
            {
                // Redirect to current page with unboundPath set as path attribute:
                redirectUrl = UrlBuilder.BuildUrl(View.Context.Request.AppRelativeCurrentExecutionFilePath, "path", unboundPath);
                View.Context.Response.Redirect(redirectUrl);
            }
        }

        public void SendMail()
        {
            // Without a mail value, the error is shown and no redirect happens. This can occur for
            // a user, group, contact or inetOrgPerson, because InitMailPanel shows their mail
            // panel even when mail is absent.
            if (!View.TargetObjectInfo.Contains("mail"))
            {
                OperationResult result = new OperationResult(ManageDirectoryStrings.ErrorEmailNotSpecified, OperationResultType.Error);
                View.Page.DisplayResult(result);
                return;
            }

            System.Collections.Generic.Dictionary<string, string> args = new System.Collections.Generic.Dictionary<string, string>();
            args.Add("email", View.TargetObjectInfo.GetPropertyValue<string>("mail"));
            // The raw URL of the current request is passed as ReturnUrl alongside the address.
            args.Add("ReturnUrl", View.Context.Request.RawUrl);
            string redirectUrl = UrlBuilder.BuildUrl("~/SendMail.aspx", args);
            View.Context.Response.Redirect(redirectUrl);
        }

        public void AddToBasket()
        {
            try
            {
                byte[] objectGuid = View.TargetObjectInfo.GetPropertyValue<byte[]>("objectGuid");
                // A missing GUID is reported, and the method returns before the redirect at its
                // end.
                if (objectGuid == null)
                {
                    OperationResult errorResult = new OperationResult(ManageDirectoryStrings.ErrorAddToBasketObjectId, OperationResultType.Error);
                    View.Page.DisplayResult(errorResult);
                    return;
                }

                string displayName = View.TargetObjectInfo.Name;
                BasketItem basketItem = new BasketItem(objectGuid, displayName);
                // The user's settings are loaded, the item is appended and the settings are saved;
                // a BasketSizeExceededException from these steps is caught below.
                UserUISettings settings = CurrentUserInfo.LoadUserSettings(View.Context);
                settings.Basket.Items.Add(basketItem);
                CurrentUserInfo.SaveUISettings(settings, View.Context);
                OperationResult successResult = OperationResult.CreateSuccessOperationResult(null);
                View.Page.DisplayResult(successResult);
            }
            catch (BasketSizeExceededException ex)
            {
                OperationResult result = OperationResult.CreateErrorOperationResult(ex, null);
                View.Page.DisplayResult(result);
            }
            catch (COMException ex)
            {
                OperationResult result = OperationResult.CreateErrorOperationResult(ex, null);
                View.Page.DisplayResult(result);
            }


            // This is reached after success and after either caught exception, so the current page
            // reloads in every case except a missing GUID.
            string redirectUrl = UrlBuilder.BuildUrl(View.Context.Request.AppRelativeCurrentExecutionFilePath, "path", View.TargetObjectInfo.Path.ToString());
            View.Context.Response.Redirect(redirectUrl);
        }

        public void Export(IExportProvider provider)
        {
            if (provider == null)
                throw new ArgumentNullException("provider");


            try
            {
                // An empty RequiredProperties list is passed as null rather than as an empty
                // collection.
                byte[] fileContents = Daldalio.Adaxes.Web.Export.ExportUtils.Export(
                    View.Context.CurrentUser.Credential,
                    provider,
                    new string[] { View.TargetObjectInfo.Path.ToString() },
                    provider.RequiredProperties.Count == 0 ? null : provider.RequiredProperties);

                // The file name is built from the object's name, taken from its path, plus the
                // provider's extension.
                string fileName = Daldalio.Adaxes.Web.Export.ExportUtils.BuildExportFileName(
                    Daldalio.Adaxes.Web.Utils.AdsiHelper.ExtractObjectName(View.TargetObjectInfo.Path),
                    provider.Extension);

                // The file is sent in the current response; unlike the other actions, Export shows
                // a result only on COM failure and never redirects.
                FileInfo fileInfo = new FileInfo(fileName, provider.ContentType, fileContents);
                FileSender sender = new FileSender(View.Context);
                sender.Send(fileInfo);
            }
            catch (COMException ex)
            {
                OperationResult result = OperationResult.CreateErrorOperationResult(ex, null);
                View.Page.DisplayResult(result);
            }
        }

        #region Private Methods

        #region UI property initialization

        private void InitEditPanel(IAdmAllowedOperationsInfo allowedOperationsInfo)
        {
            // This only narrows visibility: a panel the view already hides stays hidden, and a
            // visible one is hidden when no properties may be modified.
            if (View.EditPanelVisible)
            {
                string[] editableProperties = (string[])allowedOperationsInfo.PropertiesAllowedToModify;
                if (editableProperties.Length == 0)
                {
                    View.EditPanelVisible = false;
                }
                else
                {
                    View.EditLinkUrl = UrlBuilder.BuildUrl("~/EditObject.aspx", "path", View.TargetObjectInfo.Path.ToString());
                }
            }
        }

        private void InitRenamePanel(IAdmAllowedOperationsInfo allowedOperationsInfo)
        {
            if (allowedOperationsInfo.CanBeRenamed)
            {
                View.RenamePanelVisible = true;

                string objectType = View.TargetObjectInfo.ObjectType;
                // Per-type configuration may be absent, giving null here.
                ObjectTypeElement objectTypeConfig = WebInterfaceSection.ReadOnlyInstance.ObjectTypes[objectType];

                // A configured rename control path switches to a link to RenameObject.aspx;
                // otherwise the inline rollup button is used, with its text box prefilled with the
                // current name.
                if (objectTypeConfig != null && objectTypeConfig.ObjectRenameControl != null && !String.IsNullOrEmpty(objectTypeConfig.ObjectRenameControl.ControlPath))
                {
                    View.RenameRollupButtonVisible = false;
                    View.RenameLinkVisible = true;
                    View.RenameLinkUrl = UrlBuilder.BuildUrl("~/RenameObject.aspx", "path", View.TargetObjectInfo.Path.ToString());
                }
                else
                {
                    View.RenameRollupButtonVisible = true;
                    View.RenameLinkVisible = false;
                    View.RenameTextBoxValue = View.TargetObjectInfo.Name;
                }
            }
            else
            {
                View.RenamePanelVisible = false;
            }
        }

        private void InitAddToBasketPanel()
        {
            View.AddToBasketPanelVisible = WebInterfaceSection.ReadOnlyInstance.BasketComponent.Enabled;
        }

        private void InitMailPanel()
        {
            // A disabled component hides the panel regardless of the object.
            if (!WebInterfaceSection.ReadOnlyInstance.SendMailComponent.Enabled)
            {
                View.SendMailPanelVisible = false;
            }
            else
            {
                if (View.TargetObjectInfo.Contains("mail"))
                {
                    View.SendMailPanelVisible = true;
                }
                else if (
                    StringComparer.OrdinalIgnoreCase.Equals(View.TargetObjectInfo.ObjectType, "group") ||
                    StringComparer.OrdinalIgnoreCase.Equals(View.TargetObjectInfo.ObjectType, "contact") ||
                    StringComparer.OrdinalIgnoreCase.Equals(View.TargetObjectInfo.ObjectType, "user") ||
                    StringComparer.OrdinalIgnoreCase.Equals(View.TargetObjectInfo.ObjectType, "inetOrgPerson"))
                {
                    // Types are compared case-insensitively. For these types the panel shows even
                    // without a mail value; for example, with a user that has no mail, SendMail
                    // then reports ErrorEmailNotSpecified.
                    View.SendMailPanelVisible = true;
                }
                else
                {
                    View.SendMailPanelVisible = false;
                }
            }
        }

        private void InitFavoriteStarPanel()
        {
            // The star needs both the favorites component enabled and a current user object; when
            // shown, it is given the target's objectGuid and name.
            if (!WebInterfaceSection.ReadOnlyInstance.MyFavoritesComponent.Enabled)
            {
                View.StarPanelVisible = false;
            }
            else if (CurrentUserInfo.AdmObject == null)
            {
                View.StarPanelVisible = false;
            }
            else
            {
                View.StarPanelVisible = true;
                View.FavoritesExtenderObjectId = View.TargetObjectInfo.GetPropertyValue<byte[]>("objectGuid");
                View.FavoritesExtenderObjectName = View.TargetObjectInfo.Name;
            }
        }

        #endregion

        #endregion
    }
}
