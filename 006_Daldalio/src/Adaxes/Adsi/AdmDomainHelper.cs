using System;

using Interop = Daldalio.Adaxes.Interop.Adsi;
using PersistentObjects = Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Adsi.Utils;
using System.Runtime.InteropServices;
using System.DirectoryServices.Protocols;
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Directory.Connectors.OnPremise;
using Daldalio.Adaxes.Resources;
using System.Security;

namespace Daldalio.Adaxes.Adsi
{
    internal static class AdmDomainHelper
    {
        /// <summary>
        /// One second is 10,000,000 ticks of 100 ns. For example, 42 days (3,628,800 s) is stored
        /// as 36,288,000,000,000.
        /// </summary>
        private const int convertCoefficient = 10000000;

        private const int E_ADS_BAD_PARAMETER = unchecked ((int) 0x80005008);

        private const int E_ADS_PROPERTY_NOT_FOUND = unchecked ((int) 0x8000500D);

        #region Methods

        /// <summary>
        /// Returns the minimum length of the password for a domain.
        /// </summary>
        /// <returns>The minimum permitted length for a password, given in characters.</returns>
        public static int GetMinPasswordLength (Interop.Adsi.IAdmTop obj)
        {
            // A plain integer attribute, cast straight from the ADSI value with no unit
            // conversion.
            return (int)((Interop.Adsi.IADs) obj).Get ("minPwdLength");
        }

        /// <summary>
        /// Sets the minimum length of the password for a domain.
        /// </summary>
        public static void SetMinPasswordLength (Interop.Adsi.IAdmTop obj, int value)
        {
            ((Interop.Adsi.IADs) obj).Put ("minPwdLength", value);
        }

        /// <summary>
        /// Returns the minimum age of the password for a domain -  the minimum permitted period for which a password can exist before it 
        /// must be changed.
        /// </summary>
        /// <returns>The minimum period that the password exists, given in seconds.</returns>
        public static int GetMinPasswordAge (Interop.Adsi.IAdmTop obj)
        {
            return GetIntervalPropertyValue (obj, "minPwdAge");
        }

        /// <summary>
        /// Sets the minimum age of the password for a domain - the minimum permitted period for which a password can exist before it must
        /// be changed.
        /// </summary>
        /// <param name="value">The minimum period that the password exists, given in seconds.</param>
        public static void SetMinPasswordAge (Interop.Adsi.IAdmTop obj, int value)
        {
            SetIntervalPropertyValue (obj, "minPwdAge", value);
        }

        /// <summary>
        /// Returns the maximum age of the password for a domain - the maximum period that a password can exist before it 
        /// must be changed.
        /// </summary>
        /// <returns>The maximum period that the password exists, given in seconds.</returns>
        public static int GetMaxPasswordAge (Interop.Adsi.IAdmTop obj)
        {
            return GetIntervalPropertyValue (obj, "maxPwdAge");
        }

        /// <summary>
        /// Sets the maximum age of the password for a domain - the maximum period that a password can exist before it must be changed.
        /// </summary>
        /// <param name="value">The maximum period that the password exists, given in seconds.</param>
        public static void SetMaxPasswordAge (Interop.Adsi.IAdmTop obj, int value)
        {
            SetIntervalPropertyValue (obj, "maxPwdAge", value);
        }

        /// <summary>
        /// Returns the lockout threshold - the number of failed user-initiated sign-in attempts that cause a user account to be locked out.
        /// </summary>
        /// <returns>The lockout threshold.</returns>
        public static int GetMaxBadPasswordsAllowed (Interop.Adsi.IAdmTop obj)
        {
            return (int)((Interop.Adsi.IADs) obj).Get ("lockoutThreshold");
        }

        /// <summary>
        /// Sets the lockout threshold - the number of failed user-initiated sign-in attempts that cause a user account to be locked out.
        /// </summary>
        public static void SetMaxBadPasswordsAllowed (Interop.Adsi.IAdmTop obj, int value)
        {
            ((Interop.Adsi.IADs) obj).Put ("lockoutThreshold", value);
        }

        /// <summary>
        /// Returns the size of the password history for a domain - a count of the number of previous passwords that are stored.
        /// </summary>
        /// <returns>The size of the password history.</returns>
        public static int GetPasswordHistoryLength (Interop.Adsi.IAdmTop obj)
        {
            return (int)((Interop.Adsi.IADs) obj).Get ("pwdHistoryLength");
        }

        /// <summary>
        /// Sets the size of the password history for a domain - a count of the number of previous passwords that are stored.
        /// </summary>
        public static void SetPasswordHistoryLength (Interop.Adsi.IAdmTop obj, int value)
        {
            ((Interop.Adsi.IADs) obj).Put ("pwdHistoryLength", value);
        }

        /// <summary>
        /// Gets the lockout duration value in seconds - the number of seconds that locked out accounts
        /// remain locked out before automatically becoming unlocked.
        /// </summary>
        /// <returns>The lockout duration.</returns>
        public static int GetAutoUnlockInterval (Interop.Adsi.IAdmTop obj)
        {
            return GetIntervalPropertyValue (obj, "lockoutDuration");
        }

        /// <summary>
        /// Sets the lockout duration value in seconds - the number of seconds that locked out accounts
        /// remain locked out before automatically becoming unlocked.
        /// </summary>
        public static void SetAutoUnlockInterval (Interop.Adsi.IAdmTop obj, int value)
        {
            SetIntervalPropertyValue (obj, "lockoutDuration", value);
        }

        /// <summary>
        /// Gets the lockout window value in seconds - the number of seconds before bad logon counts are reset.
        /// </summary>
        /// <returns>The lockout window.</returns>
        public static int GetLockoutObservationInterval (Interop.Adsi.IAdmTop obj)
        {
            return GetIntervalPropertyValue (obj, "lockOutObservationWindow");
        }

        /// <summary>
        /// Sets the lockout window in seconds - the number of seconds before bad logon counts are reset.
        /// </summary>
        public static void SetLockoutObservationInterval (Interop.Adsi.IAdmTop obj, int value)
        {
            SetIntervalPropertyValue (obj, "lockOutObservationWindow", value);
        }

        /// <summary>
        /// Gets the functional level of a domain.
        /// </summary>
        /// <returns>Functional level of the domain.</returns>
        public static PersistentObjects.ADM_DOMAIN_FUNCTIONAL_LEVEL_ENUM GetDomainFunctionalLevel (Interop.Adsi.IAdmTop obj)
        {
            // The level comes from RootDSE domainFunctionality on the server in the object path,
            // not from an attribute of this object.
            if (obj.DirectoryType == DirectoryType.AzureAD)
                throw new NotSupportedException (DirectoryStrings.OperationNotSupportedAzureAD);

            NtdsServerInfo serverInfo = ServerInfoFactory.GetOnPremiseServerInfo (((IAdmObject)obj).ObjectInfo.Path.Server);

            return MsDsBehaviorVersionConverter.ConvertToDomainFunctionalLevel(
                (MsDsBehaviorVersion) serverInfo.RootDse.DomainFunctionality
            );
        }

        /// <summary>
        /// Sets a new functional level for a domain.
        /// </summary>
        /// <param name="level">New functional level for the domain.</param>
        public static void SetDomainFunctionalLevel (Interop.Adsi.IAdmTop obj, PersistentObjects.ADM_DOMAIN_FUNCTIONAL_LEVEL_ENUM level)
        {
            if (obj.DirectoryType == DirectoryType.AzureAD)
                throw new NotSupportedException (DirectoryStrings.OperationNotSupportedAzureAD);

            // These two levels are rejected as bad parameters before anything is written, so no
            // partial change is staged.
            if (
                level == PersistentObjects.ADM_DOMAIN_FUNCTIONAL_LEVEL_ENUM.ADM_DOMAIN_FUNCTIONAL_LEVEL_2003INTERIM ||
                level == PersistentObjects.ADM_DOMAIN_FUNCTIONAL_LEVEL_ENUM.ADM_DOMAIN_FUNCTIONAL_LEVEL_2000MIXED
            )
                throw new ComExceptionBuilder(E_ADS_BAD_PARAMETER, null).CreateException ();

             ((Interop.Adsi.IADs) obj).Put ("nTMixedDomain", 0);
             ((Interop.Adsi.IADs) obj).Put ("msDS-Behavior-Version", (int) MsDsBehaviorVersionConverter.ConvertFromDomainFunctionalLevel (level));
        }

        /// <summary>
        /// Binds the forest cross-reference container on the same server, client context and
        /// pipelined mode as the domain.
        /// </summary>
        public static Interop.Adsi.PersistentObjects.IAdmCrossRefContainer GetForestCrossRefContainer(IAdmObject obj)
        {
            if (((Interop.Adsi.IAdmTop) obj).DirectoryType == DirectoryType.AzureAD)
                throw new NotSupportedException (DirectoryStrings.OperationNotSupportedAzureAD);

            string containerDn = WellKnownDirectoryObjectResolver.GetCrossRefContainerDN (obj.ObjectInfo.Path.Server);
            return (Interop.Adsi.PersistentObjects.IAdmCrossRefContainer) AdmObjectBinder.BindToObject 
                (
                    new AdsPath (obj.ObjectInfo.Path.Server, containerDn), 
                    obj.ObjectInfo.ClientContext,
                    obj.Pipelined
                );
        }

        /// <summary>
        /// Retrieves a collection of ntdsDSA objects for Domain Controllers in the domain.
        /// </summary>
        /// <param name="findParam">Flags to specify the retrieved Domain Controllers.</param>
        /// <returns>A collection of ntdsDSA objects for Domain Controllers in the domain.</returns>
        public static Interop.Adsi.PersistentObjects.IADsCollection FindDomainControllersNtdsDsaObjects (IAdmObject obj, Interop.Adsi.PersistentObjects.ADM_FIND_DC_PARAM_ENUM findParam)
        {
            if (((Interop.Adsi.IAdmTop) obj).DirectoryType == DirectoryType.AzureAD)
                throw new NotSupportedException (DirectoryStrings.OperationNotSupportedAzureAD);

            string[] ntdsDsaObjects;

            // ADM_FIND_DC_OBJECT reads masteredBy on the domain itself.
            // ADM_FIND_DC_CONFIGURATION_OBJECT reads it on the configuration naming context. Any
            // other value throws E_ADS_BAD_PARAMETER.
            switch (findParam)
            {
                case PersistentObjects.ADM_FIND_DC_PARAM_ENUM.ADM_FIND_DC_PARAM_DOMAIN:
                    ntdsDsaObjects = GetObjectMasteredBy (obj);
                    break;

                case PersistentObjects.ADM_FIND_DC_PARAM_ENUM.ADM_FIND_DC_PARAM_FOREST:
                    ntdsDsaObjects = GetConfigurationMasteredBy (obj);
                    break;

                default:
                    throw new ComExceptionBuilder
                        (
                            E_ADS_BAD_PARAMETER, null
                        )
                        .CreateException ();
            }

            // The distinguished names are resolved lazily against the domain's server. An empty
            // array gives an empty collection.
            return new AdmObjectDNCollection( obj.ObjectInfo.ClientContext, obj.Pipelined, ntdsDsaObjects, obj.ObjectInfo.Path.Server );
        }

        /// <summary>
        /// Gets FSMO role object from domain container.
        /// </summary>
        /// <param name="role">Flag to specify FSMO role object which we need to return.</param>
        /// <returns>FSMO role object.</returns>
        /// <remarks>
        /// The <see cref="Interop.Adsi.PersistentObjects.IAdmDomain.GetFsmoRoleObject"/> method returns related FSMO roles objects for current domain. 
        /// The following role objects can be returned:
        ///<list type="bullet">
        /// <item><description>PDC FSMO Role Object</description></item>
        /// <item><description>RID FSMO Role Object</description></item>
        /// <item><description>Infrastructure FSMO Role Object</description></item>
        /// </list>
        /// All other roles are accessed via appropriate methods of the Configuration container object.
        /// Notice that FSMO role objects must not be a member of any group in the domain or be assigned permissions to the domain. 
        /// Such restrictions prevent unauthorized users from using the Administrator group to gain access to the FSMO role objects and 
        /// therefore bypass the security system.
        /// </remarks>
        public static Interop.Adsi.IAdmTop GetFsmoRoleObject (IAdmObject obj, Interop.Adsi.PersistentObjects.ADM_FSMO_ROLE_ENUM role)
        {
            if (((Interop.Adsi.IAdmTop) obj).DirectoryType == DirectoryType.AzureAD)
                throw new NotSupportedException (DirectoryStrings.OperationNotSupportedAzureAD);

            // The role's distinguished name is worked out from the server of the domain path, and
            // the object is bound in the caller's context.
            string dn = FsmoRoleInfo.GetRoleInfo (role).GetRoleObjectDN (obj.ObjectInfo.Path.Server);
            return AdmObjectBinder.BindToObject (
                new AdsPath (obj.ObjectInfo.Path.Server, dn), 
                obj.ObjectInfo.ClientContext,
                obj.Pipelined, null);
        }

        #endregion

        #region Utility methods
        /// <summary>
        /// Divides by the coefficient using integer division, so fractions of a second are
        /// truncated. Results beyond the int range overflow in the unchecked cast.
        /// </summary>
        private static int GetIntervalPropertyValue (Interop.Adsi.IAdmTop obj, string attributeName)
        {
            long value = AdsLargeInteger.ToInt64 ((Interop.Adsi.DataTypes.IADsLargeInteger)((Interop.Adsi.IADs) obj).Get (attributeName));

            return (int) (value / convertCoefficient);
        }

        private static void SetIntervalPropertyValue (Interop.Adsi.IAdmTop obj, string attributeName, int value)
        {
            // Widens to long before multiplying, so large second counts do not overflow int. For
            // example, 86400 s becomes 864,000,000,000.
            long longValue = (long) value * convertCoefficient;
            ((Interop.Adsi.IADs) obj).Put (attributeName, new AdsLargeInteger (longValue));
        }

        private static string[] GetObjectMasteredBy (IAdmObject obj)
        {
            try
            {
                return AdsiConvert.ToArray<string>(((Interop.Adsi.IADs) obj).GetEx("masteredBy"));
            }
            catch (COMException ex)
            {
                if (ex.ErrorCode != E_ADS_PROPERTY_NOT_FOUND)
                    throw;
                return new string[0];
            }
        }

        private static string[] GetConfigurationMasteredBy (IAdmObject domainObj)
        {
            NtdsServerInfo serverInfo = ServerInfoFactory.GetOnPremiseServerInfo (domainObj.ObjectInfo.Path.Server);
            AdsPath configPath = new AdsPath (domainObj.ObjectInfo.Path.Server, serverInfo.RootDse.ConfigurationNamingContext);

            IAdmObject configObj; 
            try
            {
                configObj = AdmObjectBinder.BindToObject (configPath, domainObj.ObjectInfo.ClientContext, domainObj.Pipelined);
            }
            catch (COMException e)
            {
                // Win32 8202, after FromWin32, means the configuration object could not be bound.
                // It yields an empty list instead of an error.
                if (e.ErrorCode == Interop.ComHresult.FromWin32 (8202))
                {
                    return new string[0];
                }
                throw;
            }

            return GetObjectMasteredBy (configObj);
        }

        #endregion
    }
}
