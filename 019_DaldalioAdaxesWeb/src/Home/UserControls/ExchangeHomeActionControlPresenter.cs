/*
 * Base class for Exchange home actions. It does not perform the task itself; it hands the selected
 * objects to ExchangeTasks.aspx through URL parameters. InitView first checks that some managed
 * domain supports Exchange, and otherwise shows an error and redirects home. Chosen objects are
 * filtered: an object is kept if its parent domain supports Exchange, or if binding it shows a
 * mailbox-enabled or mail-enabled recipient. Subclasses supply the ExchangeTask, the no-match
 * message and any extra URL parameters.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Collections.Specialized;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.ManageDirectory;
using Daldalio.Adaxes.Web.Utils;
using Daldalio.Adaxes.Web.Configuration;
using Daldalio.Adaxes.Web.Resources;

namespace Daldalio.Adaxes.Web.Home.UserControls
{
    /// <summary>
    /// Represents a base presenter class for the <see cref="ITargetObjectHomeActionControl"/> components, which work with Microsoft Exchange.
    /// </summary>
    /// <typeparam name="T">
    /// <see cref="ITargetObjectHomeActionControl"/> or descendant type
    /// </typeparam>
    public abstract class ExchangeHomeActionControlPresenter<T>: TargetObjectHomeActionControlPresenter<T>
        where T: ITargetObjectHomeActionControl
    {
        #region Protected methods
        /// <summary>
        /// Initializes a new instance of the <see cref="ExchangeHomeActionControlPresenter{T}"/> class.
        /// </summary>
        /// <param name="view">The view instance.</param>
        protected ExchangeHomeActionControlPresenter(T view): base(view)
        {
        }
        #endregion

        #region Overrides
        protected override void InitView()
        {
            // The check runs before base.InitView sets up the target picker.
            EnsureExchangeSupported();

            base.InitView();
        }

        protected override void TargetObjectsAreSelected(IList<string> selectedObjectPaths)
        {
            if (selectedObjectPaths == null)
            {
                throw new ArgumentNullException("selectedObjectPaths");
            }

            // The base call stores the paths even though this method then redirects away.
            base.TargetObjectsAreSelected(selectedObjectPaths);

            if (selectedObjectPaths.Count == 0)
            {
                return;
            }

            IList<DirectoryObjectInfo> selectedObjects =
                FindSelectedObjects(selectedObjectPaths);

            NameValueCollection parameters = new NameValueCollection();
            parameters.Add("ReturnUrl", "~/Default.aspx");
            parameters.Add("exchangeTask", UrlBuilder.ConvertEnumToString(this.ExchangeTask));

            // One object is passed directly by path. Several objects are stored in
            // CrossPageDataManager, and only the returned GUID is placed in the URL.
            if (selectedObjects.Count == 1)
            {
                parameters.Add("path", selectedObjects[0].Path.ToString());
            }
            else
            {
                Guid dataId = CrossPageDataManager.Instance.SetData(
                    selectedObjects);
                parameters.Add(
                    "dataId",
                    dataId.ToString(string.Empty, System.Globalization.CultureInfo.InvariantCulture));
            }

            // The action's confirmation is forwarded as the confirm parameter for the task page.
            if (!String.IsNullOrEmpty(View.Action.Confirmation))
            {
                parameters.Add("confirm", View.Action.Confirmation);
            }

            parameters.Add(
                "configProdiderData",
                OperationConfigurationElementProvider.CreateProviderDataForHomeAction(
                    View.Action.Id));

            // The subclass hook runs last, so it sees every parameter added above and can add
            // more.
            BuildExchangeTaskPageUrlParameters(parameters);

            // Passing false means the current response is not ended at the redirect call.
            View.Context.Response.Redirect(
                UrlBuilder.BuildUrl("~/ExchangeTasks.aspx", parameters), false);
        }
        #endregion

        /// <summary>
        /// The default adds nothing; subclasses override it to add parameters.
        /// </summary>
        protected virtual void BuildExchangeTaskPageUrlParameters(
            NameValueCollection urlParameters)
        {
        }

        private IList<DirectoryObjectInfo> FindSelectedObjects(
            IList<string> selectedObjectPaths)
        {
            // Only objectClass and userAccountControl are requested for each selected path.
            IList<DirectoryObjectInfo> selectedObjects =
                DirectoryObjectSearcher
                .SearchObjects(
                    selectedObjectPaths,
                    new string[]
                    {
                        "objectClass",
                        "userAccountControl"
                    },
                    null,
                    View.Context);

            List<DirectoryObjectInfo> result =
                new List<DirectoryObjectInfo>(
                    selectedObjects.Count);

            // For example, of three objects, one in a domain that supports Exchange is kept
            // directly. The two from other domains are bound, and only those whose RecipientType
            // is mailbox-enabled or mail-enabled are kept.
            foreach (DirectoryObjectInfo objInfo in selectedObjects)
            {
                var domain = objInfo.GetParentDomain(View.Context);
                if (domain.IsExchangeSupported)
                {
                    result.Add(objInfo);
                    continue;
                }

                // for objects from unmanaged domains directly retrive object type
                IAdmTop obj;
                try
                {
                    obj = AdmObjectFactory.GetObject<IAdmTop>(
                        objInfo.Path,
                        View.Context);
                }
                catch (System.Runtime.InteropServices.COMException)
                {
                    throw;
                }

                // An object that does not implement IAdmExchangeMailOps is dropped without an
                // error.
                IAdmExchangeMailOps omObj =
                    obj as IAdmExchangeMailOps;
                if (omObj != null)
                {
                    if ((omObj.RecipientType == ADM_EXCHANGERECIPIENTTYPE_ENUM.ADM_EXCHANGERECIPIENTTYPE_MAILBOXENABLED)
                        || (omObj.RecipientType == ADM_EXCHANGERECIPIENTTYPE_ENUM.ADM_EXCHANGERECIPIENTTYPE_MAILENABLED))
                    {
                        result.Add(objInfo);
                        continue;
                    }
                }
            }

            // If nothing qualifies, an auto-selected target sends the user home, since there is no
            // picker to return to; otherwise the user goes to the action's HomePageLinkUrl.
            if (result.Count == 0)
            {
                TargetObjectHomeAction action = (TargetObjectHomeAction)View.Action;
                OperationResult opResult = new OperationResult(
                    UnablePerformOperationSelectedObjectsMessage,
                    OperationResultType.Error);
                View.Page.DisplayResult(opResult);

                if (action.TargetObjectSelectionInfo.IsObjectAutoSelected)
                {
                    View.Context.Response.Redirect("~/Default.aspx");
                }
                else
                {
                    View.Context.Response.Redirect(action.HomePageLinkUrl);
                }
            }

            return result;
        }

        private void EnsureExchangeSupported()
        {
            if (!IsExchangeSupported())
            {
                OperationResult opResult = new OperationResult(
                    Strings.NoExchangeServersFound,
                    OperationResultType.Error);
                View.Page.DisplayResult(opResult);
                View.Context.Response.Redirect("~/Default.aspx");
            }
        }

        protected abstract string UnablePerformOperationSelectedObjectsMessage
        {
            get;
        }

        protected abstract ExchangeTask ExchangeTask
        {
            get;
        }

        /// <summary>
        /// This returns true as soon as any cached managed domain supports Exchange, and false for
        /// an empty domain list.
        /// </summary>
        protected virtual bool IsExchangeSupported()
        {
            bool exchangeFound = false;

            ManagedDomainCache cache = new ManagedDomainCache(View.Context);

            foreach (ManagedDomain domain in cache.GetDomains(true))
            {
                if (domain.IsExchangeSupported)
                {
                    exchangeFound = true;
                    break;
                }
            }

            return exchangeFound;
        }
    }
}
