/*
 * Serves asynchronous Office 365 requests for a single directory object through two executors,
 * selected by operation name. The load executor binds the object named by the TargetObjectPath
 * argument and returns an O365Properties snapshot for the client. The save executor takes the
 * client's JSON O365Properties and copies sign-in blocking, location and per-license assignment
 * onto the server-side properties, then commits them. Both executors pass the bound object through
 * CastToO365Account, which raises FeatureNotSupportedException when the object cannot act as an
 * Office 365 account. Save failures from COM come back as an error OperationResult, while load
 * failures propagate as exceptions.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.CloudServices.Office365;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Resources;
using Daldalio.Adaxes.Web.Script;
using Daldalio.Adaxes.Web.Utils;
using Daldalio.Adaxes.Ldap;

namespace Daldalio.Adaxes.Web.ManageDirectory.Controls.O365
{
    /// <summary>
    /// Handles user's asynchronous Office 365 properties requests.
    /// </summary>
    internal class O365CallbackRequestHandler : CallbackRequestHandler
    {
        /// <summary>
        /// Identifier of this handler, alongside the operation names and the argument keys that
        /// client requests use.
        /// </summary>
        public const string Key = "O365CallbackRequestHandler";

        public const string LoadO365PropertiesOperationName = "LoadO365Properties";
        public const string SaveO365PropertiesOperationName = "SaveO365Properties";
        
        public const string TargetObjectPathKey = "TargetObjectPath";
        public const string O365PropertiesKey = "O365Properties";

        // Creates executors to handle distinct operation names.
        protected override ICollection<CallbackRequestOperationExecutor> CreateExecutors()
        {
            // One executor per operation name; each reports its name through OperationName.
            return new CallbackRequestOperationExecutor[]
            {
                new LoadO365PropertiesExecutor(),
                new SaveO365PropertiesExecutor()
            };
        }

        private class LoadO365PropertiesExecutor : CallbackRequestOperationExecutor
        {
            public override string OperationName
            {
                get { return LoadO365PropertiesOperationName; }
            }

            public override object Execute(IDictionary<string, object> arguments, IHttpContext context)
            {
                if (arguments == null)
                {
                    throw new ArgumentNullException("arguments");
                }
                if (context == null)
                {
                    throw new ArgumentNullException("context");
                }

                // Both executors bind with secure authentication using the path string taken from
                // this argument.
                string targetObjectPath = GetArgument<string>(arguments, TargetObjectPathKey, true);
                AdsPath adsTargetObjectPath = new AdsPath(targetObjectPath);
                IAdmTop targetObject;
                try
                {
                    targetObject =
                        AdmObjectFactory.GetObject<IAdmTop>(adsTargetObjectPath, context, ADS_AUTHENTICATION_ENUM.ADS_SECURE_AUTHENTICATION);
                }
                catch (COMException comEx)
                {
                    // Every COM error except this one is rethrown unchanged.
                    if (comEx.ErrorCode != ComHresult.FromWin32(8240)) // No such object on the server.
                    {
                        throw;
                    }
                    // Only a DN path has a parent and a leaf to build the fake user from, so other
                    // path types rethrow.
                    if (adsTargetObjectPath.PathType == AdsPathType.DN)
                    {
                        // This looks like a fake user account. Try to create adapter to see if
                        // anything's wrong with O365 settings.
                        // If creation succeeds just show empty Office 365 panel.
                        targetObject = GetFakeUser(adsTargetObjectPath, context);
                        // A failed fake-user creation rethrows the original "no such object"
                        // exception rather than the creation error.
                        if (targetObject == null)
                        {
                            throw;
                        }
                    }
                    else
                    {
                        throw;
                    }
                }

                IAdmO365Account o365Account = CastToO365Account(targetObject, context);

                try
                {
                    IAdmO365AccountProperties o365Properties = o365Account.GetOffice365Properties();
                    return new O365Properties(o365Properties);
                }
                catch (COMException comEx)
                {
                    // Other COM errors propagate; this one code is turned into a
                    // CallbackProcessingException carrying the O365NoAssociatedTenant message.
                    if (comEx.ErrorCode != -2147463155)
                    {
                        throw;
                    }
                    throw new CallbackProcessingException(Strings.O365NoAssociatedTenant);
                }
            }

            /// <summary>
            /// Binds the parent container on the same server and calls Create("user", leafRdn)
            /// without SetInfo, so no directory object is written. Any COMException from this
            /// produces null, which the caller treats as failure.
            /// </summary>
            private static IAdmTop GetFakeUser(AdsPath path, IHttpContext context)
            {
                DN dn = new DN(path.DN);
                DN parentDN = dn.Parent;
                AdsPath parentPath = new AdsPath(path.Server, parentDN.ToString());
                try
                {
                    IADsContainer parentContainer =
                        AdmObjectFactory.GetObject<IADsContainer>(parentPath, context, ADS_AUTHENTICATION_ENUM.ADS_SECURE_AUTHENTICATION);
                    Rdn cn = dn.Leaf;
                    IAdmTop fakeUser = (IAdmTop)parentContainer.Create("user", cn.ToString());
                    return fakeUser;
                }
                catch (COMException)
                {
                    return null;
                }
            }
        }

        private class SaveO365PropertiesExecutor : CallbackRequestOperationExecutor
        {
            public override string OperationName
            {
                get { return SaveO365PropertiesOperationName; }
            }

            /// <summary>
            /// The steps run in this order: bind, check Office 365 support, read the current server
            /// properties, overlay the client values, then commit with both SetOffice365Properties
            /// and SetInfo.
            /// </summary>
            public override object Execute(IDictionary<string, object> arguments, IHttpContext context)
            {
                if (arguments == null)
                {
                    throw new ArgumentNullException("arguments");
                }

                if (context == null)
                {
                    throw new ArgumentNullException("context");
                }

                string targetObjectPath = GetArgument<string>(arguments, TargetObjectPathKey, true);
                AdsPath adsTargetObjectPath = new AdsPath(targetObjectPath);
                IAdmTop targetObject =
                    AdmObjectFactory.GetObject<IAdmTop>(adsTargetObjectPath, context, ADS_AUTHENTICATION_ENUM.ADS_SECURE_AUTHENTICATION);

                IAdmO365Account o365Account = CastToO365Account(targetObject, context);
                IAdmO365AccountProperties o365Properties = o365Account.GetOffice365Properties();

                string o365PropertiesString = GetArgument<string>(arguments, O365PropertiesKey, true);
                O365Properties accountO365Properties =
                    JavaScriptUtils.Deserialize<O365Properties>(o365PropertiesString);

                o365Properties.SignInBlocked = accountO365Properties.SignInBlocked;
                o365Properties.Location = accountO365Properties.LocationName;

                // Only licenses known to the server are updated. A server license with no client
                // entry keeps its assignment, and client entries for unknown SKUs are ignored.
                foreach (IAdmO365License license in o365Properties.Licenses)
                {
                    O365LicenseInfo licenseInfo = accountO365Properties.GetLicenseInfo(license.Sku.SkuPartNumber);
                    if (licenseInfo != null)
                    {
                        license.Assigned = licenseInfo.Assigned;
                    }
                }

                // This applies only when the account has no ObjectId yet and nothing has been
                // marked as modified.
                if (string.IsNullOrEmpty(o365Properties.ObjectId) &&
                    !o365Properties.ContainsModifications)
                {
                    o365Properties.SignInBlockedModificationEnabled = true; // Hack to force license modification
                }

                // COM failures while committing are returned as an error result with the last
                // operation info rather than thrown. Other exception types still propagate.
                try
                {
                    o365Account.SetOffice365Properties(o365Properties);
                    targetObject.SetInfo();
                    return OperationResult.CreateSuccessOperationResult(AdsiHelper.GetLastOperationInfo(targetObject));
                }
                catch (COMException comEx)
                {
                    return OperationResult.CreateErrorOperationResult(comEx, AdsiHelper.GetLastOperationInfo(targetObject));
                }
            }
        }

        /// <summary>
        /// Being able to cast is not enough. PingIAdmO365Account must also succeed, and any
        /// exception it throws is treated as unsupported, becoming FeatureNotSupportedException.
        /// </summary>
        private static IAdmO365Account CastToO365Account(IAdmTop targetObject, IHttpContext context)
        {
            IAdmO365Account o365Account = targetObject as IAdmO365Account;
            if (o365Account != null)
            {
                try
                {
                    o365Account.PingIAdmO365Account();
                }
                catch (Exception)
                {
                    o365Account = null;
                }
            }
            if (o365Account == null)
            {
                throw FeatureNotSupportedException.Create(context);
            }
            return o365Account;
        }
    }
}
