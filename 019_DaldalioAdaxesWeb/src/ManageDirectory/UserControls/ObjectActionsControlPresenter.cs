/*
 * Presenter for the action bar on a directory object page, covering edit, rename, move, copy,
 * delete, send mail, print, export and favorites. When the view loads, it first hides the panels
 * that configuration disables for the object's type. Each Init method then skips panels that are
 * already hidden, and hides its own panel or sets up its link URL or event handler based on the
 * user's permissions and settings. Rename, move and delete run through AdsiHelper, show their
 * result and then redirect. All of this works on the view's TargetObject, which must have the
 * attributes listed by AddRequiredProperties loaded.
 */
using System;
using System.Collections.Generic;
using System.Web;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.AccessControl;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.ManageDirectory.Controls;
using Daldalio.Adaxes.Web.Utils;
using Daldalio.Adaxes.Web.Configuration;
using Daldalio.Adaxes.Web.Favorites.Controls;
using Daldalio.Adaxes.Web.Export;
using System.Collections.Specialized;
using Daldalio.Adaxes.Web.Configuration.ManageDirectory;
using FileInfo = Daldalio.Adaxes.Web.Utils.FileInfo;

namespace Daldalio.Adaxes.Web.ManageDirectory.UserControls
{
    /// <summary>
    /// Provides object action buttons that perform supported tasks on an object.
    /// </summary>
    public class ObjectActionsControlPresenter : AuthenticatedUserPresenter<ObjectActionsControlPresenter._IObjectActionsControl>
    {
        /// <summary>
        /// Represents the <see cref="ObjectActionsControlPresenter"/> view interface.
        /// </summary>
        public interface _IObjectActionsControl : ITargetDirectoryObjectView
        {
            /// <summary>
            /// Represents embedded object edit panel.
            /// </summary>
            IPanel EditPanel { get; }

            /// <summary>
            /// Represents link to custom edit page.
            /// </summary>
            IHyperLink EditLink { get; }

            /// <summary>
            /// Represents embedded object rename panel.
            /// </summary>
            IPanel RenamePanel { get; }

            /// <summary>
            /// Represents link to custom rename page.
            /// </summary>
            IHyperLink RenameLink { get; }

            /// <summary>
            /// Represents new name input field, which is using if an embedded rename is in effect.
            /// </summary>
            ITextBox RenameTextBox { get; }

            /// <summary>
            /// Represents rename button, which is using if an embedded rename is in effect.
            /// </summary>
            IButton RenameButton { get; }

            /// <summary>
            /// Represents rename button, which is using if an embedded rename is in effect. This
            /// button is wrapped into roll-up panel.
            /// </summary>
            IRollupButton RenameRollupButton { get; }

            /// <summary>
            /// Represents embedded object move panel.
            /// </summary>
            IPanel MovePanel { get; }

            /// <summary>
            /// Raises ContainerSelected with the chosen container's path. The presenter subscribes
            /// to it only when the object may be moved.
            /// </summary>
            IMoveObjectTargetContainerSelector MoveObjectTargetContainerSelector { get; }

            /// <summary>
            /// Represents embedded object copy panel.
            /// </summary>
            IPanel CopyPanel { get; }

            /// <summary>
            /// Represents link to custom copy page.
            /// </summary>
            IHyperLink CopyLink { get; }

            /// <summary>
            /// Represents delete panel.
            /// </summary>
            IPanel DeletePanel { get; }

            /// <summary>
            /// Represents embedded object delete button.
            /// </summary>
            ILinkButton DeleteLinkButton { get; }

            /// <summary>
            /// Represents send email panel.
            /// </summary>
            IPanel SendMailPanel { get; }

            /// <summary>
            /// Represents email send button.
            /// </summary>
            ILinkButton SendMailLinkButton { get; }

            /// <summary>
            /// Represents print panel.
            /// </summary>
            IPanel PrintPanel { get; }

            /// <summary>
            /// Represents print object link.
            /// </summary>
            IHyperLink PrintHyperLink { get; }

            /// <summary>
            /// Represents export panel.
            /// </summary>
            IPanel ExportPanel { get; }

            /// <summary>
            /// Represents roll-up button, which is using for object export in different formats.
            /// </summary>
            IExportRollupButton ExportRollupButton { get; }

            /// <summary>
            /// Add or remove object to current user favorites panel.
            /// </summary>
            IPanel AddRemoveFavoritePanel { get; }

            /// <summary>
            /// Represents favorite add/remove switch element.
            /// </summary>
            IFavoriteSwitch AddRemoveFavoriteSwitch { get; }

            /// <summary>
            /// Get or set the view configuration element provider. If <see langword="null"/> default print configuration is using.
            /// </summary>
            ConfigurationElementProvider PrintViewConfigurationElementProvider { get; }
        }

        /// <summary>
        /// The constructor.
        /// </summary>
        /// <param name="view">The view.</param>
        public ObjectActionsControlPresenter(_IObjectActionsControl view)
            : base(view)
        {
            // All setup runs during Load. Load runs on every request before ASP.NET raises
            // postback events, so the click and export handlers attached there are in place when
            // those events fire.
            View.Load += View_Load;
        }

        /// <summary>
        /// Tells the presenter about required properties.
        /// </summary>
        /// <param name="requiredProperties">The collection of required attributes.</param>
        /// <exception cref="ArgumentNullException">Throws when
        /// <paramref name="requiredProperties"/> is a <see langword="null"/> reference.</exception>
        public static void AddRequiredProperties(HashSet<string> requiredProperties)
        {
            if (requiredProperties == null)
            {
                throw new ArgumentNullException("requiredProperties");
            }

            // mail is read by the send mail checks and objectGuid by the favorites switch, so both
            // must be loaded for those panels to work.
            requiredProperties.Add("objectClass");
            requiredProperties.Add("objectGuid");
            requiredProperties.Add("mail");
        }

        /// <summary>
        /// Configure only hides panels and never shows them. It runs before the Init methods, which
        /// return early for hidden panels, so a disabled operation is never set up.
        /// </summary>
        private void Configure()
        {
            DirectoryObjectOperationManager directoryObjectOperationHelper = DirectoryObjectOperationManager.GetInstance(View.Context);

            HashSet<string> disabledStandardOperations = directoryObjectOperationHelper.GetDisabledStandardOperationNames(View.TargetObject.ObjectType);

            if (disabledStandardOperations.Contains("edit"))
            {
                View.EditPanel.Visible = false;
            }

            if (disabledStandardOperations.Contains("rename"))
            {
                View.RenamePanel.Visible = false;
            }

            if (disabledStandardOperations.Contains("move"))
            {
                View.MovePanel.Visible = false;
            }

            if (disabledStandardOperations.Contains("copy"))
            {
                View.CopyPanel.Visible = false;
            }

            if (disabledStandardOperations.Contains("delete"))
            {
                View.DeletePanel.Visible = false;
            }

            if (disabledStandardOperations.Contains("sendMail"))
            {
                View.SendMailPanel.Visible = false;
            }

            if (disabledStandardOperations.Contains("print"))
            {
                View.PrintPanel.Visible = false;
            }

            if (disabledStandardOperations.Contains("export"))
            {
                View.ExportPanel.Visible = false;
            }
        }

        private void View_Load(object sender, EventArgs args)
        {
            // With no target object the control is hidden, since no handlers are wired.
            if (View.TargetObject == null)
            {
                View.Visible = false;
                return;
            }

            Configure();

            try {
                // The cast is not guarded, so only a COMException is caught. If one Init call
                // throws, the calls after it do not run, and those panels keep their current
                // visibility with no URLs or handlers set.
                IAdmAllowedOperationsInfo allowedOperationsInfo = (IAdmAllowedOperationsInfo)View.TargetObject.AdmObject;

                InitEditPanel(allowedOperationsInfo);
                InitRenamePanel(allowedOperationsInfo);
                InitMovePanel(allowedOperationsInfo);
                InitCopyPanel();
                InitDeletePanel(allowedOperationsInfo);
                InitSendMailPanel();
                InitPrintPanel();
                InitExportPanel();
                InitAddRemoveFavoritePanel();
            } catch (System.Runtime.InteropServices.COMException e) {
                OperationResult opResult = OperationResult.CreateErrorOperationResult(e, null);
                View.Page.DisplayResult(opResult);
            }
        }

        /// <summary>
        /// The edit link stays only if the object type's configuration has an object editor element
        /// present and the user may modify at least one property.
        /// </summary>
        private void InitEditPanel(IAdmAllowedOperationsInfo allowedOperationsInfo)
        {
            if (!View.EditPanel.Visible) {
                return;
            }

            ManageActiveDirectorySettingsElement manageActiveDirectorySettings = WebInterfaceSection.ReadOnlyInstance.ManageActiveDirectorySettings;
            DirectoryObjectTypeElement objectTypeElement = manageActiveDirectorySettings.ObjectTypes.GetObjectTypeElement(View.TargetObject.ObjectType, true);

            if (objectTypeElement.ObjectEditor == null || !objectTypeElement.ObjectEditor.ElementInformation.IsPresent) {
                View.EditPanel.Visible = false;
                return;
            }

            string[] permissions = (string[])allowedOperationsInfo.PropertiesAllowedToModify;

            // An empty array means the user may not change any property, so there is nothing to
            // edit.
            if (permissions.Length == 0) {
                View.EditPanel.Visible = false;
                return;
            }

            View.EditLink.NavigateUrl = BuildTargetObjectOperationUrl("~/EditObject.aspx");
        }

        /// <summary>
        /// Rename works in one of two ways. It links to a separate rename page when one is
        /// configured for the type; otherwise it uses the inline roll-up with a text box and
        /// button.
        /// </summary>
        private void InitRenamePanel(IAdmAllowedOperationsInfo allowedOperationsInfo)
        {
            if (!View.RenamePanel.Visible) {
                return;
            }

            if (!allowedOperationsInfo.CanBeRenamed) {
                View.RenamePanel.Visible = false;
                return;
            }

            ManageActiveDirectorySettingsElement manageActiveDirectorySettings = WebInterfaceSection.ReadOnlyInstance.ManageActiveDirectorySettings;

            string targetObjectType = View.TargetObject.ObjectType;
            DirectoryObjectTypeElement objectTypeElement = manageActiveDirectorySettings.ObjectTypes.GetObjectTypeElement(targetObjectType, true);

            if (objectTypeElement.ObjectRenameControl != null && objectTypeElement.ObjectRenameControl.ElementInformation.IsPresent) {
                View.RenameLink.Visible = true;
                View.RenameRollupButton.Visible = false;
                View.RenameLink.NavigateUrl = BuildTargetObjectOperationUrl("~/RenameObject.aspx");
            } else {
                View.RenameLink.Visible = false;
                View.RenameRollupButton.Visible = true;
                // The text box is filled with the current name, so the user edits it rather than
                // retyping the whole name.
                View.RenameTextBox.Text = View.TargetObject.Name;
                View.RenameButton.Click += RenameButton_Click;
            }
        }

        /// <summary>
        /// The result is displayed first. The redirect then uses the path AdsiHelper reports for
        /// the object after the rename.
        /// </summary>
        private void RenameButton_Click(object sender, EventArgs e)
        {
            string newName = View.RenameTextBox.Text;
            string targetPath;
            OperationResult opResult = AdsiHelper.RenameObject(View.TargetObject.AdmObject, newName, View.Context, out targetPath);
            View.Page.DisplayResult(opResult);
            RedirectToSamePageWithUpdatedPath(targetPath);
        }

        private void InitMovePanel(IAdmAllowedOperationsInfo allowedOperationsInfo)
        {
            if (!View.MovePanel.Visible) {
                return;
            }

            if (!allowedOperationsInfo.CanBeMoved) {
                View.MovePanel.Visible = false;
                return;
            }

            View.MoveObjectTargetContainerSelector.ContainerSelected += MoveObjectTargetContainerSelector_ContainerSelected;
        }

        /// <summary>
        /// ContainerPath is the ADS path of the destination container. After the move, the redirect
        /// uses the object's new path from MoveObject.
        /// </summary>
        private void MoveObjectTargetContainerSelector_ContainerSelected(object sender, DirectoryContainerSelectedEventArgs args)
        {
            string targetContainerAdsPath = args.ContainerPath;
            string targetPath;
            OperationResult opResult = AdsiHelper.MoveObject(View.TargetObject.AdmObject, targetContainerAdsPath, View.Context, out targetPath);
            View.Page.DisplayResult(opResult);
            RedirectToSamePageWithUpdatedPath(targetPath);
        }

        /// <summary>
        /// Copy requires that the user can create objects of the target's type. If no aggregate
        /// provider is available, the check is skipped and the link is shown.
        /// </summary>
        private void InitCopyPanel()
        {
            if (!View.CopyPanel.Visible) {
                return;
            }

            IAdmAggregateAllowedOperationsProvider allowedOperationsProvider = AdmServiceExtender.GetAggregateAllowedOperationsProvider(NearestService, View.Context);

            if (allowedOperationsProvider != null) {
                IAdmAggregateAllowedOperationsInfo allowedOperationsInfo = allowedOperationsProvider.GetCurrentUserAllowedOperationsInfo(new string[] { View.TargetObject.ObjectType });

                if (!allowedOperationsInfo.CanAnyObjectBeCreated()) {
                    View.CopyPanel.Visible = false;
                    return;
                }
            }

            // Unlike the other links, the copy link's text is set here, from the OperationNames
            // resources.
            View.CopyLink.Text = Resources.OperationNames.copy;
            View.CopyLink.NavigateUrl = BuildTargetObjectOperationUrl("~/CopyObject.aspx");
        }

        private void InitDeletePanel(IAdmAllowedOperationsInfo allowedOperationsInfo)
        {
            if (!View.DeletePanel.Visible) {
                return;
            }

            // The panel is kept if either CanBeDeleted(true) or CanBeDeleted(false) returns true.
            if (!allowedOperationsInfo.CanBeDeleted(true) && !allowedOperationsInfo.CanBeDeleted(false)) {
                View.DeletePanel.Visible = false;
                return;
            }

            View.DeleteLinkButton.Click += DeleteLinkButton_Click;
        }

        private void DeleteLinkButton_Click(object sender, EventArgs e)
        {
            IAdmTop targetAdmObject = View.TargetObject.AdmObject;
            // The parent path is read before the delete call, so it is still available for the
            // redirect after a successful delete.
            string parentContainerPath = ((IADs)View.TargetObject.AdmObject).Parent;
            string targetPath;
            OperationResult opResult = AdsiHelper.DeleteObject(targetAdmObject, out targetPath);
            View.Page.DisplayResult(opResult);

            string url;

            // After a successful delete the user goes to the parent container's view. Otherwise
            // the current page is reloaded with the path DeleteObject reported.
            if (opResult.ResultType == OperationResultType.Success) {
                url = UrlBuilder.BuildUrl("~/ViewObject.aspx", "path", parentContainerPath);
                View.Context.Response.Redirect(url);
            } else {
                url = UrlBuilder.BuildUrl(View.Context.Request.AppRelativeCurrentExecutionFilePath, "path", targetPath);
                View.Context.Response.Redirect(url);
            }
        }

        private void InitSendMailPanel()
        {
            if (!View.SendMailPanel.Visible) {
                return;
            }

            // Example: a "user" object without a mail value still gets the button, because of its
            // type. Clicking it then shows ErrorEmailNotSpecified instead of redirecting. Type
            // names are compared case-insensitively.
            bool sendMailSupported = false;

            if (View.TargetObject.Contains("mail")) {
                sendMailSupported = true;
            } else if (StringComparer.OrdinalIgnoreCase.Equals(View.TargetObject.ObjectType, "group") ||
                StringComparer.OrdinalIgnoreCase.Equals(View.TargetObject.ObjectType, "contact") ||
                StringComparer.OrdinalIgnoreCase.Equals(View.TargetObject.ObjectType, "user") ||
                StringComparer.OrdinalIgnoreCase.Equals(View.TargetObject.ObjectType, "inetOrgPerson")) {
                sendMailSupported = true;
            }

            if (sendMailSupported) {
                View.SendMailLinkButton.Click += SendMailLinkButton_Click;
            } else {
                View.SendMailPanel.Visible = false;
            }
        }

        private void SendMailLinkButton_Click(object sender, EventArgs e)
        {
            // This check is needed because objects shown only on account of their type may have no
            // mail value.
            if (!View.TargetObject.Contains("mail")) {
                OperationResult opResult = new OperationResult(Resources.Strings.ErrorEmailNotSpecified, OperationResultType.Error);
                View.Page.DisplayResult(opResult);
                return;
            }

            NameValueCollection @params = new NameValueCollection();
            @params.Add("email", View.TargetObject.GetPropertyValue<string>("mail"));
            // ReturnUrl carries the raw current URL, so the send mail page can return the user
            // here.
            @params.Add("ReturnUrl", View.Context.Request.RawUrl);

            string targetUrl = UrlBuilder.BuildUrl("~/SendMail.aspx", @params);

            View.Context.Response.Redirect(targetUrl);
        }

        private void InitPrintPanel()
        {
            if (!View.PrintPanel.Visible) {
                return;
            }

            // The capacity of 3 matches the largest number of parameters added below.
            NameValueCollection parameters = new NameValueCollection(3);

            parameters.Add("path", View.TargetObject.Path.ToString());

            // The print configuration provider is optional; without it, only the object path is
            // passed.
            if (View.PrintViewConfigurationElementProvider != null) {
                parameters.Add("configProdiderKey", View.PrintViewConfigurationElementProvider.ProviderKey);
                parameters.Add("configProdiderData", View.PrintViewConfigurationElementProvider.ProviderData);
            }

            View.PrintHyperLink.NavigateUrl = UrlBuilder.BuildUrl("~/PrintObject.aspx", parameters);
        }

        private void InitExportPanel()
        {
            if (!View.ExportPanel.Visible) {
                return;
            }

            View.ExportRollupButton.Export += ExportRollupButton_Export;
        }

        /// <summary>
        /// Exports only the target object. When the provider lists no required properties, null is
        /// passed instead of an empty list.
        /// </summary>
        private void ExportRollupButton_Export(object sender, ExportEventArgs args)
        {
            try {
                IHttpContext context = View.Context;
                IExportProvider exportProvider = args.Provider;
                string[] objectPaths = new string[1] { View.TargetObject.Path.ToString() };
                IList<string> attributes = args.Provider.RequiredProperties.Count != 0 ? args.Provider.RequiredProperties : null;
                byte[] fileContent = ExportUtils.Export(context, exportProvider, objectPaths, attributes);
                string targetObjectName = AdsiHelper.ExtractObjectName(View.TargetObject.Path);
                // The download file name is built from the object's name and the provider's file
                // extension.
                string fileName = ExportUtils.BuildExportFileName(targetObjectName, args.Provider.Extension);
                FileInfo fileInfo = new FileInfo(fileName, args.Provider.ContentType, fileContent);
                FileSender fileSender = new FileSender(View.Context);
                fileSender.Send(fileInfo);
            } catch (System.Runtime.InteropServices.COMException e) {
                // Only COM errors are shown on the page; any other exception from the export
                // propagates.
                OperationResult opResult = OperationResult.CreateErrorOperationResult(e, null);
                View.Page.DisplayResult(opResult);
            }
        }

        private void InitAddRemoveFavoritePanel()
        {
            if (!View.AddRemoveFavoritePanel.Visible) {
                return;
            }

            // The favorites switch needs both the favorites component enabled in configuration and
            // an AdmObject for the current user.
            if (!WebInterfaceSection.ReadOnlyInstance.MyFavoritesComponent.Enabled) {
                View.AddRemoveFavoritePanel.Visible = false;
                return;
            }

            if (CurrentUserInfo.AdmObject == null) {
                View.AddRemoveFavoritePanel.Visible = false;
                return;
            }

            // The switch identifies the object by its objectGuid bytes, which
            // AddRequiredProperties ensures are loaded.
            View.AddRemoveFavoriteSwitch.ObjectId = View.TargetObject.GetPropertyValue<byte[]>("objectGuid");
            View.AddRemoveFavoriteSwitch.ObjectName = View.TargetObject.Name;
        }

        /// <summary>
        /// Shared by the edit, rename and copy links. Each URL carries the target path and a
        /// ReturnUrl pointing back to the current page.
        /// </summary>
        private string BuildTargetObjectOperationUrl(string operationPage)
        {
            NameValueCollection @params = new NameValueCollection(2);
            @params.Add("path", View.TargetObject.Path.ToString());
            @params.Add("ReturnUrl", View.Context.Request.RawUrl);
            return UrlBuilder.BuildUrl(operationPage, @params);
        }
    }
}
