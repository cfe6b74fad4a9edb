/*
 * Represents a domainDns directory object with its password, lockout and functional-level
 * settings. The policy properties and lookups forward to AdmDomainHelper with the object itself.
 * The helper reads and writes attributes through IADs Get and Put, or reads the server's RootDSE
 * for the functional level, and AdmDomainPipelined forwards to the same helper.
 * CanRaiseFunctionalLevel has its own logic: it reads the masteredBy DCs and turns the result of
 * GetRaiseFunctionalLevelInfo into a yes/no answer plus the DCs that block the raise.
 */
using System;
using System.Runtime.InteropServices;
using Interop = Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Adsi.Metadata;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Remoting;
using System.Security;
using Daldalio.Serialization;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Interop.Adsi;

namespace Daldalio.Adaxes.Adsi
{
    [DirectoryObjectType ("domainDns")]
    public class AdmDomain : AdmUpdateBehaviorVersionAwareObject, Interop.Adsi.PersistentObjects.IAdmDomain, Interop.Adsi.PersistentObjects.IADsDomain
    {
        #region Construction

#pragma warning disable 628 // A 'protected' member in class or struct that implements interface

        /// <override />
        protected override AdmObjectPipelined CreatePipelinedObject ()
        {
            // The wrapper keeps this instance, and its CanRaiseFunctionalLevel calls back into
            // this class.
            return new AdmDomainPipelined (this);
        }

#pragma warning restore 628

        #endregion

        #region Fields

        /// <summary>
        /// When GetEx fails with this HRESULT, masteredBy is read as having no values instead of as
        /// an error.
        /// </summary>
        private const int E_ADS_PROPERTY_NOT_FOUND = unchecked ((int) 0x8000500D);

        /// <summary>
        /// One instance is shared by all domains and names the pipelined class and the IAdmDomain
        /// interface.
        /// </summary>
        private static readonly AdmObjectTypeInfo objectTypeInfo = new AdmObjectTypeInfo (typeof (AdmDomainPipelined), typeof (Interop.Adsi.PersistentObjects.IAdmDomain));

        #endregion

        #region Methods

        /// <summary>
        /// Initializes a new instance of the AdmDomain class.
        /// </summary>
        public AdmDomain ()
        {
        }

        /// <summary>
        /// Initializes a new instance of the AdmDomain class for the object with specified 
        /// information, and search result.
        /// </summary>
        /// <param name="objectInfo">The <see cref="AdmObjectInfo" /> object that specifies the 
        /// information about the object to be initialized.</param>
        /// <param name="entry">The result of Active Directory search that specifies the values 
        /// of the object properties. If the argument equals to <b>null</b>, the object properties 
        /// are loaded when needed.</param>
        public AdmDomain (AdmObjectInfo objectInfo, AdmSearchResult entry)
            : base (objectInfo, entry)
        {
        }

        public bool IsWorkgroup
        {
            get { throw new NotSupportedException (); }
        }

        public int MinPasswordLength
        {
            get { return AdmDomainHelper.GetMinPasswordLength (this); }
            set { AdmDomainHelper.SetMinPasswordLength (this, value); }
        }

        public int MinPasswordAge
        {
            // Interval properties are in seconds. The helper divides the stored large integer by
            // 10,000,000, so a stored 36000000000 reads as 3600, and the setter multiplies back in
            // long arithmetic before writing.
            get { return AdmDomainHelper.GetMinPasswordAge (this); }
            set { AdmDomainHelper.SetMinPasswordAge (this, value); }
        }

        public int MaxPasswordAge
        {
            get { return AdmDomainHelper.GetMaxPasswordAge (this); }
            set { AdmDomainHelper.SetMaxPasswordAge (this, value); }
        }

        public int MaxBadPasswordsAllowed
        {
            get { return AdmDomainHelper.GetMaxBadPasswordsAllowed (this); }
            set { AdmDomainHelper.SetMaxBadPasswordsAllowed (this, value); }
        }

        public int PasswordHistoryLength
        {
            get { return AdmDomainHelper.GetPasswordHistoryLength (this); }
            set { AdmDomainHelper.SetPasswordHistoryLength (this, value); }
        }

        public int PasswordAttributes
        {
            get { throw new NotSupportedException (); }
            set { throw new NotSupportedException (); }
        }

        public int AutoUnlockInterval
        {
            get { return AdmDomainHelper.GetAutoUnlockInterval (this); }
            set { AdmDomainHelper.SetAutoUnlockInterval (this, value); }
        }

        public int LockoutObservationInterval
        {
            get { return AdmDomainHelper.GetLockoutObservationInterval (this); }
            set { AdmDomainHelper.SetLockoutObservationInterval (this, value); }
        }

        public Interop.Adsi.PersistentObjects.ADM_DOMAIN_FUNCTIONAL_LEVEL_ENUM DomainFunctionalLevel
        {
            // Reads the domainFunctionality value from the RootDSE of the server in this object's
            // path rather than from the object's own attributes, and throws NotSupportedException
            // for Azure AD.
            get { return AdmDomainHelper.GetDomainFunctionalLevel (this); }
            // Rejects the 2000 mixed and 2003 interim levels with E_ADS_BAD_PARAMETER; otherwise
            // puts nTMixedDomain to 0 and msDS-Behavior-Version to the converted level.
            set { AdmDomainHelper.SetDomainFunctionalLevel (this, value); }
        }

        public Interop.Adsi.PersistentObjects.IAdmCrossRefContainer ForestCrossRefContainer
        {
            get { return AdmDomainHelper.GetForestCrossRefContainer (this); }
        }

        public bool CanRaiseFunctionalLevel (out Daldalio.Adaxes.Interop.Adsi.PersistentObjects.ADM_DOMAIN_FUNCTIONAL_LEVEL_ENUM maxLevelArg, out object notAppropriateDCs)
        {
            Interop.Adsi.PersistentObjects.ADM_DOMAIN_FUNCTIONAL_LEVEL_ENUM current = this.DomainFunctionalLevel;
            string[] masteredByDCs;
            try
            {
                masteredByDCs = AdsiConvert.ToArray<string>(this.GetEx("masteredBy"));
            }
            catch (COMException ex)
            {
                // Only a missing masteredBy is tolerated, and it becomes an empty DC list; any
                // other COM failure propagates.
                if (ex.ErrorCode != E_ADS_PROPERTY_NOT_FOUND)
                    throw;
                masteredByDCs = new string[0];
            }

            // All three outcomes below report MaxSupportedFunctionalLevel; they differ only in the
            // DC list and the return value.
            RaiseFunctionalLevelInfo raiseInfo = this.GetRaiseFunctionalLevelInfo(masteredByDCs, current);
            if (raiseInfo.IsAtHighestFunctionalLevel)
            {
                maxLevelArg = raiseInfo.MaxSupportedFunctionalLevel;
                notAppropriateDCs = new string[0];
                return false;
            }
            else if (raiseInfo.NotAppropriateDCs.Count > 0)
            {
                // Some DCs block a higher level, so the raise is refused and their names are
                // returned.
                maxLevelArg = raiseInfo.MaxSupportedFunctionalLevel;
                notAppropriateDCs = raiseInfo.NotAppropriateDCs.ToArray();
                return false;
            }
            else
            {
                // No DC blocks and the domain is not at the top level, so raising to maxLevelArg
                // is possible.
                maxLevelArg = raiseInfo.MaxSupportedFunctionalLevel;
                notAppropriateDCs = new string[0];
                return true;
            }
        }

        public Interop.Adsi.PersistentObjects.IADsCollection FindDomainControllersNtdsDsaObjects (Interop.Adsi.PersistentObjects.ADM_FIND_DC_PARAM_ENUM findParam)
        {
            // DOMAIN reads this object's masteredBy and FOREST reads masteredBy of the
            // configuration naming context; any other value raises E_ADS_BAD_PARAMETER.
            return AdmDomainHelper.FindDomainControllersNtdsDsaObjects (this, findParam);
        }

        public Interop.Adsi.IAdmTop GetFsmoRoleObject (Interop.Adsi.PersistentObjects.ADM_FSMO_ROLE_ENUM roleArg)
        {
            return AdmDomainHelper.GetFsmoRoleObject (this, roleArg);
        }

        #endregion

        #region Properties

        /// <override />
        public override AdmObjectTypeInfo ObjectTypeInfo
        {
            get { return objectTypeInfo; }
        }

        #endregion

        protected override string GetUpdateMsdsBehaviorVersionErrorMessage(COMException exception, string domainControllerDnsName)
        {
            if (exception == null)
                throw new ArgumentNullException("exception");

            // Two specific Win32 codes from the domain controller are turned into the server-down
            // message naming that DC.
            if (exception.ErrorCode == Interop.ComHresult.FromWin32(8207) || exception.ErrorCode == Interop.ComHresult.FromWin32(8250))
                return ExceptionHelper.FormatMessage(AdsiStrings.ErrorRaiseDomainLevelServerDownTemplate, domainControllerDnsName);

            // Any other error gets no custom text, and null is returned.
            return null;
        }
    }
}
