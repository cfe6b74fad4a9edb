/*
 * Presenter for the user-creation form that adds mailbox handling to the general directory-object
 * creator. Save supplies a userAccountControl value when the form set none. LoadView enables the
 * create-mailbox checkbox only for domains that support Exchange, and on first load presets it
 * from the user's saved UI settings. RedirectAfterCreation saves any change to that choice. If the
 * box is checked and the new user is not yet mail-enabled, it sends the browser to the Exchange
 * task page instead of doing the usual redirect.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Runtime.InteropServices;

using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Utils;

namespace Daldalio.Adaxes.Web.ManageDirectory.UserControls
{
    public class UserCreatorPresenter : DirectoryObjectCreatorPresenter
    {
        public UserCreatorPresenter(IDirectoryObjectCreator view)
            : base(view)
        {
        }

        protected override OperationResult Save(IDictionary<string, PropertyModification> modifications)
        {
            if (modifications == null)
            {
                throw new ArgumentNullException("modifications");
            }

            // A value supplied by the form wins. Otherwise userAccountControl gets an initial
            // modification built from 0 and 2 before the base save.
            if (!modifications.ContainsKey("userAccountControl"))
            {
                PropertyModification initialModification =
                    new PropertyModification("userAccountControl", 0, 2);

                modifications.Add("userAccountControl", initialModification);
            }

            return base.Save(modifications);
        }

        protected override void LoadView()
        {
            base.LoadView();

            IUserCreator view = (IUserCreator)View;
            ManagedDomain connectedDomain = view.ParentObjectInfo.GetParentDomain(view.Context);

            if (connectedDomain.IsExchangeSupported)
            {
                view.IsCreateMailboxCheckBoxEnabled = true;

                // The saved setting seeds the checkbox only on the first request. On postbacks the
                // user's current choice is kept.
                if (!View.Page.IsPostBack)
                {
                    UserUISettings settings = CurrentUserInfo.LoadUserSettings(View.Context);
                    view.IsCreateMailboxCheckBoxChecked = settings.ShowMailboxCreateFormAfterUserCreation;
                }
            }
            else
            {
                view.IsCreateMailboxCheckBoxEnabled = false;
            }
        }

        protected override void RedirectAfterCreation(OperationResult operationResult)
        {
            if (operationResult == null)
            {
                throw new ArgumentNullException("operationResult");
            }

            IUserCreator view = (IUserCreator)View;

            if (view.IsCreateMailboxCheckBoxEnabled)
            {
                UserUISettings settings = CurrentUserInfo.LoadUserSettings(view.Context);

                // The setting is written only when it differs from the stored one. A COM failure
                // while saving is ignored, so the redirect still happens.
                if (settings.ShowMailboxCreateFormAfterUserCreation != view.IsCreateMailboxCheckBoxChecked)
                {
                    settings.ShowMailboxCreateFormAfterUserCreation = view.IsCreateMailboxCheckBoxChecked;

                    try
                    {
                        CurrentUserInfo.SaveUISettings(settings, view.Context);
                    }
                    catch (COMException)
                    {
                    }
                }

                if (view.IsCreateMailboxCheckBoxChecked)
                {
                    // An Error result skips the mailbox step and falls through to the base
                    // redirect.
                    if (operationResult.ResultType == OperationResultType.Success || operationResult.ResultType == OperationResultType.Warning)
                    {
                        bool isUserMailEnabled;

                        // Any exception while probing the new object, including a failed cast to
                        // the Exchange interface, counts as not mail-enabled, so the mailbox form
                        // is offered.
                        try
                        {
                            IAdmExchangeMailOps mailOps = (IAdmExchangeMailOps)view.NewObjectInfo.AdmObject;
                            mailOps.Ping();
                            isUserMailEnabled = mailOps.RecipientType == ADM_EXCHANGERECIPIENTTYPE_ENUM.ADM_EXCHANGERECIPIENTTYPE_MAILENABLED;
                        }
                        catch (Exception)
                        {
                            isUserMailEnabled = false;
                        }

                        if (!isUserMailEnabled)
                        {
                            // ReturnUrl carries the normal post-creation address for the task
                            // page. The path value identifies the new user by its ADsPath.
                            string returnUrl = BuildUrlForRedirectionAfterSuccessCreation(view.NewObjectInfo.AdmObject.ADsPath);

                            NameValueCollection queryStringValues = new NameValueCollection();
                            queryStringValues.Add("exchangeTask", UrlBuilder.ConvertEnumToString(ExchangeTask.CreateMailbox));
                            queryStringValues.Add("path", view.NewObjectInfo.AdmObject.ADsPath);
                            queryStringValues.Add("ReturnUrl", returnUrl);

                            string url = UrlBuilder.BuildUrl("~/ExchangeTasks.aspx", queryStringValues);
                            // The return keeps the base redirect from running after this one.
                            View.Context.Response.Redirect(url);
                            return;
                        }
                    }
                }
            }

            base.RedirectAfterCreation(operationResult);
        }
    }
}
