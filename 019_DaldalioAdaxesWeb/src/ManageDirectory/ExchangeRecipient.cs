/*
 * Wraps a bound directory object as an Exchange recipient, checking at construction that it can be
 * one and capturing its recipient type. The constructor accepts only user, group, contact and
 * inetOrgPerson objects. It settles whether the recipient is in Exchange Online or on premises,
 * and it requires a working IAdmExchangeMailOps interface, throwing otherwise. Mail parameter
 * reads and writes go through a second interface resolved lazily on first use, and removal of
 * Exchange attributes is handed to AdsiHelper.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Web.Resources;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Utils;

namespace Daldalio.Adaxes.Web.ManageDirectory
{
    public class ExchangeRecipient
    {
        /// <summary>
        /// Compared case-insensitively, so an object type reported as "User" still passes the
        /// constructor check.
        /// </summary>
        private static readonly HashSet<string> ExchangeRecipientObjectTypes =
            new HashSet<string>(StringComparer.OrdinalIgnoreCase)
            {
                "user", "group", "contact", "inetOrgPerson"
            };

        private IHttpContext context;
        private BoundDirectoryObjectInfo directoryObject;
        private IAdmExchangeMailOps exchangeMailOps;
        private ADM_EXCHANGERECIPIENTTYPE_ENUM recipientType;
        private ADM_EXCHANGERECIPIENTLOCATION_ENUM recipientLocation;
        private IAdmExchangeMailParametersOps exchangeMailParametersOps;


        public ExchangeRecipient(BoundDirectoryObjectInfo directoryObject, IHttpContext context)
        {
            if (directoryObject == null)
            {
                throw new ArgumentNullException("directoryObject");
            }

            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            this.directoryObject = directoryObject;
            this.context = context;

            if (!ExchangeRecipient.ExchangeRecipientObjectTypes.Contains(this.directoryObject.ObjectType))
            {
                throw new ArgumentException(Strings.ErrorObjectNotExchangeRecipient);
            }

            // Becomes true only when the newer interface reports an Exchange Online location; in
            // every other case the domain check below runs.
            bool recipientLocationSpecified = false;

            // We must try first to get the IADmExchangeMailOps2 version to retrieve recipient location.
            IAdmExchangeMailOps2 exchangeMailOps2 = this.directoryObject.AdmObject as IAdmExchangeMailOps2;
            if (exchangeMailOps2 != null)
            {
                try
                {
                    exchangeMailOps2.PingIAdmExchangeMailOps2();
                }
                catch (Exception)
                {
                    exchangeMailOps2 = null; // Version does not match, will try the regular version.
                }
            }
            if (exchangeMailOps2 != null)
            {
                this.recipientLocation = exchangeMailOps2.RecipientLocation;

                if (this.recipientLocation == ADM_EXCHANGERECIPIENTLOCATION_ENUM.ADM_EXCHANGERECIPIENTLOCATION_EXCHANGEONLINE)
                {
                    recipientLocationSpecified = true;
                }
            }

            // For anything but Exchange Online, including a different location reported by the
            // newer interface, the object's domain must support Exchange, and the location is then
            // set to on-premises, overwriting the value read above.
            if (!recipientLocationSpecified)
            {
                ManagedDomain objectDomain = this.directoryObject.GetParentDomain(context);
                
                if (!objectDomain.IsExchangeSupported)
                {
                    throw new ArgumentException(Strings.ErrorNotExchangeServersInObjectDomain);
                }

                this.recipientLocation = ADM_EXCHANGERECIPIENTLOCATION_ENUM.ADM_EXCHANGERECIPIENTLOCATION_ONPREMISE;
            }

            // The older interface is required even when the newer one worked, because the
            // recipient type and attribute removal both use it.
            this.exchangeMailOps = directoryObject.AdmObject as IAdmExchangeMailOps;

            if (this.exchangeMailOps != null)
            {
                try
                {
                    // Any exception from the ping means the interface is treated as missing, and
                    // construction then fails with FeatureNotSupportedException.
                    this.exchangeMailOps.Ping();
                }
                catch (Exception)
                {
                    this.exchangeMailOps = null;
                }
            }

            if (this.exchangeMailOps == null)
            {
                throw FeatureNotSupportedException.Create(this.context);
            }

            // Read once here; RecipientType and the mail-enabled checks keep reporting this value
            // even if the object later changes.
            this.recipientType = this.exchangeMailOps.RecipientType;
        }


        public ADM_EXCHANGERECIPIENTTYPE_ENUM RecipientType
        {
            get { return this.recipientType; }
        }

        public BoundDirectoryObjectInfo DirectoryObject
        {
            get { return this.directoryObject; }
        }

        /// <summary>
        /// Resolved on first access from the mail ops object; when the cast or ping fails the field
        /// stays null, so every later access repeats the attempt and throws again.
        /// </summary>
        private IAdmExchangeMailParametersOps ExchangeMailParametersOps
        {
            get
            {
                if (this.exchangeMailParametersOps == null)
                {
                    this.exchangeMailParametersOps = this.exchangeMailOps as IAdmExchangeMailParametersOps;

                    if (this.exchangeMailParametersOps != null)
                    {
                        try
                        {
                            this.exchangeMailParametersOps.PingIAdmExchangeMailParametersOps();
                        }
                        catch (Exception)
                        {
                            this.exchangeMailParametersOps = null;
                        }
                    }

                    if (this.exchangeMailParametersOps == null)
                    {
                        throw FeatureNotSupportedException.Create(this.context);
                    }
                }

                return this.exchangeMailParametersOps;
            }
        }

        /// <summary>
        /// True for a mail-enabled recipient that is not a group, which, given the constructor's
        /// type check, means a user, contact or inetOrgPerson.
        /// </summary>
        public bool IsMailEnabledPerson()
        {
            if (this.RecipientType != ADM_EXCHANGERECIPIENTTYPE_ENUM.ADM_EXCHANGERECIPIENTTYPE_MAILENABLED)
            {
                return false;
            }

            if (StringComparer.OrdinalIgnoreCase.Equals(this.DirectoryObject.ObjectType, "group"))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Mirrors IsMailEnabledPerson: true only when the recipient is mail-enabled and its object
        /// type is group, compared case-insensitively.
        /// </summary>
        public bool IsMailEnabledGroup()
        {
            if (this.RecipientType != ADM_EXCHANGERECIPIENTTYPE_ENUM.ADM_EXCHANGERECIPIENTTYPE_MAILENABLED)
            {
                return false;
            }

            if (!StringComparer.OrdinalIgnoreCase.Equals(this.DirectoryObject.ObjectType, "group"))
            {
                return false;
            }

            return true;
        }

        public IAdmExchangeMailParameters GetMailParameters()
        {
            return this.ExchangeMailParametersOps.GetMailParameters();
        }

        /// <summary>
        /// Only COMException is turned into an error result; other exceptions propagate. In both
        /// outcomes the last operation info is read from the object and newRecipientPath is filled
        /// from it, so callers get a path on success and on a COM failure alike.
        /// </summary>
        public OperationResult SetMailParameters(IAdmExchangeMailParameters mailParameters, out string newRecipientPath)
        {
            if (mailParameters == null)
            {
                throw new ArgumentNullException("mailParameters");
            }

            try
            {
                this.ExchangeMailParametersOps.SetMailParameters(mailParameters,
                    ADM_SET_EXCHANGE_PARAMS_FLAGS_ENUM.ADM_SET_EXCHANGE_PARAMS_FLAGS_NONE);

                var operationResult = OperationResult.CreateSuccessOperationResult(
                    AdsiHelper.GetLastOperationInfo(this.directoryObject.AdmObject));
                newRecipientPath = AdsiHelper.RestoreObjectPath(this.directoryObject.AdmObject);
                return operationResult;
            }
            catch (COMException exception)
            {
                var operationResult = OperationResult.CreateErrorOperationResult(exception,
                    AdsiHelper.GetLastOperationInfo(this.directoryObject.AdmObject));
                newRecipientPath = AdsiHelper.RestoreObjectPath(this.directoryObject.AdmObject);
                return operationResult;
            }
        }

        /// <summary>
        /// Uses the mail ops interface checked in the constructor, not the lazily resolved
        /// parameters interface, so it works even where that one is unsupported.
        /// </summary>
        public OperationResult RemoveAllExchangeAttributes(out string newRecipientPath)
        {
            return AdsiHelper.RemoveExchangeAttributes(this.exchangeMailOps, out newRecipientPath);
        }
    }
}
