/*
 * Exposes the same domain settings as AdmDomain for pipelined access by wrapping an AdmDomain
 * instance. Every property and lookup backed by AdmDomainHelper receives this wrapper, not the
 * wrapped object. Attribute reads and writes therefore go through the pipelined object, and any
 * object the helper binds takes this instance's Pipelined flag. Only CanRaiseFunctionalLevel is
 * handed back to the wrapped AdmDomain, where its logic lives.
 */
using System;

using Interop = Daldalio.Adaxes.Interop.Adsi;
using System.Security;
using Daldalio.Adaxes.Resources;

namespace Daldalio.Adaxes.Adsi
{
    /// <summary>
    /// Represents the AdmDomain object in pipelined mode.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible (true)]
    public class AdmDomainPipelined : AdmContainerPipelined, Interop.Adsi.PersistentObjects.IAdmDomain, Interop.Adsi.PersistentObjects.IADsDomain
    {
        #region Constuction

        /// <summary>
        /// Initializes the instance of the AdmDomainPipelined class.
        /// </summary>
        /// <param name="nonPipelinedObject">The original <see cref="AdmDomain"/> object that should be interacted with in pipelined mode.</param>
        public AdmDomainPipelined (AdmDomain nonPipelinedObject)
            : base (nonPipelinedObject)
        {
        }

        #endregion

        #region Methods

        /// <see cref="Interop.Adsi.PersistentObjects.IADsDomain.IsWorkgroup"/>
        public bool IsWorkgroup
        {
            // Not supported in either mode; AdmDomain behaves the same way.
            get { throw new NotSupportedException (); }
        }

        /// <see cref="Interop.Adsi.PersistentObjects.IAdmDomain.MinPasswordLength"/>
        public int MinPasswordLength
        {
            // Password length, lockout threshold and history length are plain integers read and
            // written with IADs Get and Put on this wrapper.
            get { return AdmDomainHelper.GetMinPasswordLength (this); }
            set { AdmDomainHelper.SetMinPasswordLength (this, value); }
        }

        /// <see cref="Interop.Adsi.PersistentObjects.IAdmDomain.MinPasswordAge"/>
        public int MinPasswordAge
        {
            // Age and lockout intervals are given in seconds and stored as large integers of
            // 10,000,000 units per second; for example, 60 seconds is written as 600000000.
            get { return AdmDomainHelper.GetMinPasswordAge (this); }
            set { AdmDomainHelper.SetMinPasswordAge (this, value); }
        }

        /// <see cref="Interop.Adsi.PersistentObjects.IAdmDomain.MaxPasswordAge"/>
        public int MaxPasswordAge
        {
            get { return AdmDomainHelper.GetMaxPasswordAge (this); }
            set { AdmDomainHelper.SetMaxPasswordAge (this, value); }
        }

        /// <see cref="Interop.Adsi.PersistentObjects.IAdmDomain.MaxBadPasswordsAllowed"/>
        public int MaxBadPasswordsAllowed
        {
            get { return AdmDomainHelper.GetMaxBadPasswordsAllowed (this); }
            set { AdmDomainHelper.SetMaxBadPasswordsAllowed (this, value); }
        }

        /// <see cref="Interop.Adsi.PersistentObjects.IAdmDomain.PasswordHistoryLength"/>
        public int PasswordHistoryLength
        {
            get { return AdmDomainHelper.GetPasswordHistoryLength (this); }
            set { AdmDomainHelper.SetPasswordHistoryLength (this, value); }
        }

        /// <see cref="Interop.Adsi.PersistentObjects.IAdmDomain.PasswordAttributes"/>
        public int PasswordAttributes
        {
            // Throws in both directions, matching AdmDomain.
            get { throw new NotSupportedException (); }
            set { throw new NotSupportedException (); }
        }

        /// <see cref="Interop.Adsi.PersistentObjects.IAdmDomain.AutoUnlockInterval"/>
        public int AutoUnlockInterval
        {
            get { return AdmDomainHelper.GetAutoUnlockInterval (this); }
            set { AdmDomainHelper.SetAutoUnlockInterval (this, value); }
        }

        /// <see cref="Interop.Adsi.PersistentObjects.IAdmDomain.LockoutObservationInterval"/>
        public int LockoutObservationInterval
        {
            get { return AdmDomainHelper.GetLockoutObservationInterval (this); }
            set { AdmDomainHelper.SetLockoutObservationInterval (this, value); }
        }

        /// <see cref="Interop.Adsi.PersistentObjects.IAdmDomain.DomainFunctionalLevel"/>
        public Interop.Adsi.PersistentObjects.ADM_DOMAIN_FUNCTIONAL_LEVEL_ENUM DomainFunctionalLevel
        {
            // Both directions throw NotSupportedException when the object's directory type is
            // Azure AD.
            get { return AdmDomainHelper.GetDomainFunctionalLevel (this); }
            // Writes nTMixedDomain and msDS-Behavior-Version through this wrapper; the 2000 mixed
            // and 2003 interim levels are refused with E_ADS_BAD_PARAMETER.
            set { AdmDomainHelper.SetDomainFunctionalLevel (this, value); }
        }

        /// <see cref="Interop.Adsi.PersistentObjects.IAdmDomain.ForestCrossRefContainer"/>
        public Interop.Adsi.PersistentObjects.IAdmCrossRefContainer ForestCrossRefContainer
        {
            // The container is bound with this wrapper's client context and its Pipelined flag.
            get { return AdmDomainHelper.GetForestCrossRefContainer (this); }
        }

        /// <see cref="Interop.Adsi.PersistentObjects.IAdmDomain.CanRaiseFunctionalLevel"/>
        public bool CanRaiseFunctionalLevel (out Daldalio.Adaxes.Interop.Adsi.PersistentObjects.ADM_DOMAIN_FUNCTIONAL_LEVEL_ENUM maxLevelArg, out object notAppropriateDCs)
        {
            // The masteredBy read and the raise check run on the wrapped AdmDomain, so this call
            // uses its non-pipelined attribute access.
            return ((Interop.Adsi.PersistentObjects.IAdmDomain)this.NonPipelinedObject).CanRaiseFunctionalLevel(out maxLevelArg, out notAppropriateDCs);
        }

        /// <see cref="Interop.Adsi.PersistentObjects.IAdmDomain.FindDomainControllersNtdsDsaObjects"/>
        public Interop.Adsi.PersistentObjects.IADsCollection FindDomainControllersNtdsDsaObjects (Interop.Adsi.PersistentObjects.ADM_FIND_DC_PARAM_ENUM findParam)
        {
            // Returns a DN collection tied to this wrapper's context and server; a missing
            // masteredBy yields an empty collection rather than an error.
            return AdmDomainHelper.FindDomainControllersNtdsDsaObjects (this, findParam);
        }

        /// <see cref="Interop.Adsi.PersistentObjects.IAdmDomain.GetFsmoRoleObject"/>
        public Interop.Adsi.IAdmTop GetFsmoRoleObject (Interop.Adsi.PersistentObjects.ADM_FSMO_ROLE_ENUM roleArg)
        {
            // The role object is bound on the server of this wrapper's path.
            return AdmDomainHelper.GetFsmoRoleObject (this, roleArg);
        }

        #endregion
    }
}
