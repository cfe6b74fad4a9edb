namespace Daldalio.Adaxes.Web.Common.Controls.GridView
{
    using System;
    using System.Collections.Generic;

    using Daldalio.Adaxes.Interop.Adsi.AccessControl;
    using Daldalio.Adaxes.Interop.Adsi.Exchange;
    using Daldalio.Adaxes.Ldap;
    using Daldalio.Adaxes.Web.Utils;

    /// <summary>
    /// Contains methods and properties.
    /// </summary>
    public class GridViewOperationAdjustUIContext
    {
        #region Constants and Fields

        /// <summary>
        /// The allowed operations.
        /// </summary>
        private IAdmAggregateAllowedOperationsInfo allowedOperations;

        /// <summary>
        /// The allowed extended rights.
        /// </summary>
        private HashSet<Guid> allowedExtendedRights;

        /// <summary>
        /// The exchange allowed operations info.
        /// </summary>
        private ExchangeAllowedOperationsInfo exchangeAllowedOperationsInfo;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="T:GridViewOperationAdjustUIContext"/> class.
        /// </summary>
        /// <param name="allowedOperations">The interface providing methods
        /// to determine allowed operations on the collection of objects.</param>
        public GridViewOperationAdjustUIContext(IAdmAggregateAllowedOperationsInfo allowedOperations)
        {
            // A null allowedOperations means no restriction is known, and most checks below then
            // report the operation as allowed.
            this.allowedOperations = allowedOperations;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the exchange allowed operations info.
        /// </summary>
        public ExchangeAllowedOperationsInfo ExchangeAllowedOperationsInfo
        {
            get
            {
                // The value is built once and cached; its result, including the fallbacks taken on
                // errors, is reused for the life of this context.
                if (this.exchangeAllowedOperationsInfo == null)
                {
                    this.exchangeAllowedOperationsInfo = this.BuildExchangeAllowedOperationsInfo();
                }

                return this.exchangeAllowedOperationsInfo;
            }
        }

        /// <summary>
        /// Gets the allowed extended rights.
        /// </summary>
        private HashSet<Guid> AllowedExtendedRights
        {
            get
            {
                // The set stays null when allowedOperations is null, and a null set means every
                // extended right is allowed.
                if (this.allowedExtendedRights == null && allowedOperations != null)
                {
                    this.allowedExtendedRights = new HashSet<Guid>();
                    string[] controlIdStrings = ((IAdmAggregateAllowedOperationsInfo2)allowedOperations).GetGrantedExtendedRights();
                    Guid controlId;
                    foreach (string controlIdString in controlIdStrings)
                    {
                        // A string that is not a valid GUID throws here and leaves a partly filled
                        // set cached for later reads.
                        controlId = new Guid(controlIdString);
                        this.allowedExtendedRights.Add(controlId);
                    }
                }

                return this.allowedExtendedRights;
            }
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Determines whether Move operation is allowed on any of
        /// collection of objects represented by the methods's owner.
        /// </summary>
        /// <returns>true if Move operation is allowed on any of objects; otherwise, false.</returns>
        public bool CanAnyObjectBeMoved()
        {
            if (this.allowedOperations == null)
            {
                return true;
            }

            return this.allowedOperations.CanAnyObjectBeMoved();
        }

        /// <summary>
        /// Determines whether Delete operation is allowed on any of
        /// collection of objects represented by the methods's owner.
        /// </summary>
        /// <returns>true if Delete operation is allowed on any of objects; otherwise, false.</returns>
        public bool CanAnyObjectBeDeleted()
        {
            if (this.allowedOperations == null)
            {
                return true;
            }

            return this.allowedOperations.CanAnyObjectBeDeleted();
        }

        /// <summary>
        /// Determines if specified custom command can be executed.
        /// </summary>
        /// <param name="customCommandId">Identifier of allowed custom command.</param>
        /// <returns>True if specified custom command can be executed; false otherwise.</returns>
        public bool CanCustomCommandBeExecuted(Guid customCommandId)
        {
            // The right to run all custom commands covers every command; otherwise the command's
            // own identifier has to be granted.
            return
                this.CanExtendedRightOperationBeExecuted(
                    Daldalio.Adaxes.Ldap.ExtendedRights.ExecuteAllCustomCommands) ||
                    this.CanExtendedRightOperationBeExecuted(customCommandId);
        }

        /// <summary>
        /// Returns true if property <paramref name="propertyName"/> can be modified on any
        /// of objects represented by the interface. False otherwise.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        /// <returns>True if property <paramref name="propertyName"/> can be modified on any
        /// of objects represented by the interface. False otherwise.</returns>
        public bool CanPropertyBeModified(string propertyName)
        {
            if (this.allowedOperations == null)
            {
                return true;
            }

            return this.allowedOperations.CanPropertyBeModified(propertyName);
        }
        
        /// <summary>
        /// Determines if operation can be performed for objects with specified Private AdmExtendedRight GUID.
        /// </summary>
        /// <param name="extendedRightGuid">Private AdmExtendedRight GUID.</param>
        /// <returns>True if extended can be performed for objects with specified Private AdmExtendedRight GUID; false otherwise.</returns>
        public bool CanExtendedRightOperationBeExecuted(Guid extendedRightGuid)
        {
            if (this.AllowedExtendedRights == null)
            {
                return true;
            }

            return this.AllowedExtendedRights.Contains(extendedRightGuid);
        }

        /// <summary>
        /// The can any object be added as member.
        /// </summary>
        /// <returns>
        /// If true then yes; otherwise, no.
        /// </returns>
        public bool CanAnyObjectBeAddedAsMember()
        {
            if (allowedOperations == null)
            {
                return true;
            }

            try
            {
                // If the object does not support the second interface, or its Ping fails, the
                // exception is caught and adding members is treated as allowed.
                IAdmAggregateAllowedOperationsInfo2 aggregatedOperationsObj2 =
                    (IAdmAggregateAllowedOperationsInfo2)allowedOperations;
                aggregatedOperationsObj2.PingIAdmAggregateAllowedOperationsInfo2();

                return aggregatedOperationsObj2.CanAnyObjectBeAddedAsMember();
            }
            catch (Exception)
            {
                return true;
            }
        }

        /// <summary>
        /// Determines whether any of objects of the specified types are fetched.
        /// </summary>
        /// <param name="gridView">The grid view.</param>
        /// <param name="objectTypes">Types of the objects.</param>
        /// <returns>If any objects were fetched - true; false otherwise.</returns>
        public bool IsAnyObjectOfTypeFetched(IGridView gridView, params string[] objectTypes)
        {
            if (gridView == null)
            {
                throw new ArgumentNullException("gridView");
            }

            // If no types have been recorded as fetched, the answer is yes for any type.
            if (gridView.FetchedObjectTypes.Count == 0)
            {
                return true;
            }

            if (objectTypes != null)
            {
                foreach (string type in objectTypes)
                {
                    if (gridView.FetchedObjectTypes.Contains(type))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Determines whether exchange is supported in current context.
        /// </summary>
        /// <param name="gridView">The grid view.</param>
        /// <returns>
        /// True is exchange is supported in current context; false otherwise.
        /// </returns>
        public bool IsExchangeSupportedInCurrentContext(IGridView gridView)
        {
            if (gridView == null)
            {
                throw new ArgumentNullException("gridView");
            }

            ISearchDirectoryInfo dirInfo = gridView as ISearchDirectoryInfo;
            if (dirInfo == null)
            {
                return false;
            }

            IHttpContext context = gridView.Context;
            ManagedDomainCache manageDomainCache = new ManagedDomainCache(context);

            // When searching all domains, it is enough that any managed domain supports Exchange.
            if (dirInfo.SearchInAllDomains)
            {
                foreach (var domain in manageDomainCache.GetDomains(false))
                {
                    if (domain.IsExchangeSupported)
                    {
                        return true;
                    }
                }

                return false;
            }

            // Without a base path there is no domain to check, so Exchange is assumed to be
            // supported.
            if(string.IsNullOrEmpty(dirInfo.BaseObjectPath))
            {
                return true;
            }
            
            try
            {
                Daldalio.Adaxes.Adsi.AdsPath objectPath = new Daldalio.Adaxes.Adsi.AdsPath(dirInfo.BaseObjectPath);
                // Paths that are not distinguished names cannot be mapped to a domain and are
                // treated as supported.
                if (objectPath.PathType != Daldalio.Adaxes.Adsi.AdsPathType.DN)
                {
                    return true;
                }

                string domainName = AdsiHelper.GetObjectDomain(objectPath);

                if (string.IsNullOrEmpty(domainName))
                {
                    return false;
                }

                try
                {
                    var domain = manageDomainCache.GetDomain(domainName);
                    return domain.IsExchangeSupported;
                }
                catch (Daldalio.Adaxes.Adsi.Exceptions.InvalidDomainException)
                {
                    return false;
                }
            }
            catch (FormatException)
            {
                return true;
            }
        }

        /// <summary>
        /// Determines whether o365 tenant exist.
        /// </summary>
        /// <param name="gridView">
        /// The grid view.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// </exception>
        /// <returns>
        /// True if o365 tenant is exist; unless false.
        /// </returns>
        public bool IsO365TenantWithExchangeExist(IGridView gridView)
        {
            if (gridView == null)
            {
                throw new ArgumentNullException("gridView");
            }

            var adaxesService = AdaxesServiceFactory.Instance.GetNearestService(gridView.Context);
            return adaxesService.IsO365TenantWithExchangeExist(gridView.Context);
        }

        /// <summary>
        /// Determines whether sending SMS is supported.
        /// </summary>
        /// <param name="gridView">
        /// The grid view.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// </exception>
        /// <returns>
        /// True - send sms supported; otherwise false.
        /// </returns>
        public bool IsSendSmsSupported(IGridView gridView)
        {
            if (gridView == null)
            {
                throw new ArgumentNullException("gridView");
            }

            string errorMessage;
            return AdsiHelper.IsSendSmsSupported(gridView.Context, out errorMessage);
        }

        #endregion

        #region Non-Public methods
        /// <summary>
        /// Builds exchange allowed operations info.
        /// </summary>
        /// <returns>
        /// The built exchange allowed operations info.
        /// </returns>
        private ExchangeAllowedOperationsInfo BuildExchangeAllowedOperationsInfo()
        {
            try
            {
                IAdmAggregateExchangeAllowedOperationsInfo
                    exchangeOps;
                
                try
                {
                    // A failed cast or a failed Ping means there is no Exchange operations policy;
                    // the decision then falls back on whether mailNickname can be modified.
                    exchangeOps = (IAdmAggregateExchangeAllowedOperationsInfo)this.allowedOperations;
                    exchangeOps.PingIAdmAggregateExchangeAllowedOperationsInfo();
                }
                catch (Exception)
                {
                    // No exchange operations policy.
                    if (this.CanPropertyBeModified("mailNickname"))
                    {
                        return
                            Daldalio.Adaxes.Web.Common.ExchangeAllowedOperationsInfo.
                                CreateInstanceWithAllOperations();
                    }
                    else
                    {
                        return new ExchangeAllowedOperationsInfo();
                    }
                }

                ADM_EXCHANGEOPS_ENUM[] ops = exchangeOps.GetAllowedExchangeOperations();
                return new ExchangeAllowedOperationsInfo(ops);
            }
            catch(Exception)
            {
                // Any other failure, including one in GetAllowedExchangeOperations, grants every
                // Exchange operation.
                return Daldalio.Adaxes.Web.Common.ExchangeAllowedOperationsInfo.CreateInstanceWithAllOperations();
            }
        }
        #endregion
    }
}
