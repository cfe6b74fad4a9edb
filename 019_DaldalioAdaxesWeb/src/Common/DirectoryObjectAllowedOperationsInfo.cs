#region

using System;
using System.Collections.Generic;

using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Utils;

#endregion

namespace Daldalio.Adaxes.Web.Common
{
    /// <summary>
    /// Wraps the allowed-operations object and caches each answer, so every property asks the inner
    /// object at most once.
    /// </summary>
    public class DirectoryObjectAllowedOperationsInfo
    {
        private IAdmAllowedOperationsInfo innerObject;

        private bool? canBeMoved;

        private bool? canBeRenamed;

        private HashSet<string> objectTypesAllowedToCreate;

        private HashSet<string> propertiesAllowedToModify;

        private HashSet<Guid> grantedExtendedRights;

        private bool? canBeDeletedAsLeaf;

        private bool? canBeDeletedAsSubtree;

        private ExchangeAllowedOperationsInfo exchangeOperationsInfo;

        /// <summary>
        /// Creates an instance of <see cref="DirectoryObjectAllowedOperationsInfo"/>.
        /// </summary>
        /// <exception cref="ArgumentNullException"/>
        public DirectoryObjectAllowedOperationsInfo(IAdmAllowedOperationsInfo innerObject)
        {
            if (innerObject == null)
                throw new ArgumentNullException("innerObject");

            this.innerObject = innerObject;
        }


        /// <summary>
        /// Gets <code>true</code> if the current user is allowed to move the directory object;
        /// otherwise, <code>false</code>.
        /// </summary>
        public bool CanBeMoved
        {
            get
            {
                // A nullable field marks "not yet fetched", so a cached false is not fetched
                // again.
                if (!canBeMoved.HasValue)
                    canBeMoved = innerObject.CanBeMoved;

                return canBeMoved.Value;
            }
        }


        /// <summary>
        /// Gets <code>true</code> if the current user is allowed to rename the directory object;
        /// otherwise, <code>false</code>.
        /// </summary>
        public bool CanBeRenamed
        {
            get
            {
                if (!canBeRenamed.HasValue)
                    canBeRenamed = innerObject.CanBeRenamed;

                return canBeRenamed.Value;
            }
        }


        /// <summary>
        /// Gets whether the directory object can be deleted without deleting its children.
        /// </summary>
        public bool CanBeDeletedAsLeaf
        {
            get
            {
                // false asks about deleting the object alone; CanBeDeletedAsSubtree passes true to
                // include its children.
                if (!canBeDeletedAsLeaf.HasValue)
                    canBeDeletedAsLeaf = innerObject.CanBeDeleted(false);

                return canBeDeletedAsLeaf.Value;
            }
        }


        /// <summary>
        /// Gets whether the object can be deleted along with its children.
        /// </summary>
        public bool CanBeDeletedAsSubtree
        {
            get
            {
                if (!canBeDeletedAsSubtree.HasValue)
                    canBeDeletedAsSubtree = innerObject.CanBeDeleted(true);

                return canBeDeletedAsSubtree.Value;
            }
        }


        /// <summary>
        /// Gets an object which contains information about
        /// allowed Exchange operations.
        /// </summary>
        public ExchangeAllowedOperationsInfo ExchangeOperationsInfo
        {
            get
            {
                // Built on first use and then reused; a fallback value is cached the same way.
                if (exchangeOperationsInfo == null)
                    exchangeOperationsInfo = BuildExchangeOperationsInfo();

                return exchangeOperationsInfo;
            }
        }


        /// <summary>
        /// Returns <code>true</code> if the current user is allowed to create
        /// a certain directory object within the current directory object.
        /// </summary>
        /// <param name="childObjectType">Type of the child object.</param>
        /// <returns><code>true</code> or <code>false</code></returns>
        /// <exception cref="ArgumentNullException"/>
        public bool CanChildObjectBeCreated(string childObjectType)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(childObjectType, "childObjectType");

            // Names are cached in a case-insensitive set, so "User" and "user" match.
            if (objectTypesAllowedToCreate == null)
            {
                string[] types = (string[])innerObject.ObjectTypesAllowedToCreate;
                objectTypesAllowedToCreate = new HashSet<string>(types, StringComparer.OrdinalIgnoreCase);
            }

            return objectTypesAllowedToCreate.Contains(childObjectType);
        }


        /// <summary>
        /// Checks whether the specified attribute can be modified by user.
        /// </summary>
        /// <param name="propertyName">The name of property to check.</param>
        /// <returns><c>true</c> if the property can be modified, otherwise - <c>false</c>.</returns>
        public bool CanPropertyBeModified(string propertyName)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(propertyName, "propertyName");

            if (propertiesAllowedToModify == null)
            {
                // This list also drives the Exchange fallback through the "mailNickname" check.
                string[] properties = (string[])innerObject.PropertiesAllowedToModify;
                propertiesAllowedToModify = new HashSet<string>(properties, StringComparer.OrdinalIgnoreCase);
            }

            return propertiesAllowedToModify.Contains(propertyName);
        }


        /// <summary>
        /// Returns <code>true</code> if the specified
        /// extended right is granted on the current directory
        /// object; otherwise, <code>false</code>.
        /// </summary>
        public bool IsExtendedRightGranted(Guid extendedRightGuid)
        {
            // Each entry must be a GUID string; one that is not throws FormatException here, and
            // the set stays unbuilt until a later call.
            if (grantedExtendedRights == null)
            {
                string[] extendedRights = (string[])innerObject.GrantedExtendedRights;

                grantedExtendedRights = new HashSet<Guid>();

                foreach (string extendedRigth in extendedRights)
                    grantedExtendedRights.Add(new Guid(extendedRigth));
            }

            return grantedExtendedRights.Contains(extendedRightGuid);
        }


        /// <summary>
        /// Falls back in two steps: if the Exchange interface cast or ping fails, it uses the
        /// property check; any later failure allows every operation.
        /// </summary>
        private ExchangeAllowedOperationsInfo BuildExchangeOperationsInfo()
        {
            try
            {
                IAdmExchangeAllowedOperationsInfo exchangeInfo;
                try
                {
                    exchangeInfo = (IAdmExchangeAllowedOperationsInfo)innerObject;
                    exchangeInfo.PingIAdmExchangeAllowedOperationsInfo();
                }
                catch (Exception)
                {
                    return ExchangeOperationsInfoLegacyService();
                }

                ADM_EXCHANGEOPS_ENUM[] operations = exchangeInfo.GetAllowedExchangeOperations();

                return new ExchangeAllowedOperationsInfo(operations);
            }
            catch (Exception)
            {
                return ExchangeAllowedOperationsInfo.CreateInstanceWithAllOperations();
            }
        }


        private ExchangeAllowedOperationsInfo ExchangeOperationsInfoLegacyService()
        {
            // Permission to modify mailNickname is taken as permission for all Exchange
            // operations, and otherwise none are allowed.
            if (CanPropertyBeModified("mailNickname"))
            {
                return ExchangeAllowedOperationsInfo.CreateInstanceWithAllOperations();
            }

            return new ExchangeAllowedOperationsInfo();
        }
    }
}
