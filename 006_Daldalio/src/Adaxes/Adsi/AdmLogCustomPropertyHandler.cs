namespace Daldalio.Adaxes.Adsi
{
    using System;
    using System.Runtime.InteropServices;
    using Daldalio.Adaxes.Adsi.Search;
    using Daldalio.Adaxes.Directory;
    using Daldalio.Adaxes.Interop;
    using Daldalio.Adaxes.Interop.Adsi;
    using Daldalio.Adaxes.Interop.Adsi.Cache;
    using Daldalio.Adaxes.Utils;

    /// <summary>
    /// Exposes the DN of a log child object for the extending object. The log object is created on
    /// first read if it does not already exist.
    /// </summary>
    public class AdmLogCustomPropertyHandler : SingleCustomPropertyHandler
    {
        private const int ErrorObjectAlreadyExists = 5010;

        /// <summary>
        /// The name of the object class of the determined log object.
        /// </summary>
        private readonly string logObjectClass;

        /// <summary>
        /// Initializes new instance of <see cref="AdmLogCustomPropertyHandler"/> class.
        /// </summary>
        /// <param name="propertyName">The name of the property that holds the log object DN.</param>
        /// <param name="logObjectClass">The object class of the log object.</param>
        public AdmLogCustomPropertyHandler(string propertyName, string logObjectClass)
            : base(propertyName, true, ADSTYPEENUM.ADSTYPE_DN_STRING)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(logObjectClass, "logObjectClass");
            this.logObjectClass = logObjectClass;
        }

        /// <summary>
        /// Invoked when the property is requested, is not found in the property cache,
        /// and the object is requested from the directory.
        /// </summary>
        protected override void OnPropertyRequesting(ReadPropertiesContext context)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            base.OnPropertyRequesting(context);
            // Makes the property be loaded with the extending object, so FetchPropertyValues can
            // use the preloaded search result and avoid creating an object.
            context.ExtendingObjectRequestedProperties[this.PropertyName] = this.PropertyName;
        }

        /// <summary>
        /// Fetches the property values of the extending object and stores these values in 
        /// <paramref name="context"/>.
        /// </summary>
        /// <param name="context">
        /// <see cref="ReadPropertiesContext"/> instance which holds context data required
        /// to read property values.
        /// </param>
        /// <returns>
        /// An array of property values or null if the refresh may not be done.
        /// </returns>
        protected override object[] FetchPropertyValues(ReadPropertiesContext context)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            if (!context.TargetObject.ObjectInfo.Bound)
            {
                return null;
            }

            string propValue;

            if (context.ExtendingObjectSearchResult != null &&
                context.ExtendingObjectSearchResult.Properties.Contains(this.PropertyName))
            {
                // if the information about the log object (or its DN) is been preloaded as a part of search result.
                propValue = (string)context.ExtendingObjectSearchResult.Properties[this.PropertyName].Value;
            }
            else
            {
                // otherwise try to get the log object DN
                IADsContainer extendingObj = (IADsContainer)context.ExtendingObject;

                // Creates the log object with a generated RDN, enabled, and bound to the target
                // through its GUID bytes.
                string rdn = AdsiHelper.GenerateRdn(extendingObj, this.logObjectClass);
                IAdmObject logObject = (IAdmObject)extendingObj.Create(this.logObjectClass, rdn);
                ((IADs)logObject).Put(SchemaPropertyNames.Adm_Enabled, true);
                ((IADs)logObject).Put(SchemaPropertyNames.Adm_InspectedObjectGuid,
                    context.TargetObject.ObjectInfo.ObjectGuid.ToByteArray());
                try
                {
                    ((IADs)logObject).SetInfo();
                }
                catch (COMException ex)
                {
                    // An "object already exists" error means another writer created the log first.
                    // Its DN is then reread from the directory. If it still cannot be found, the
                    // original error is rethrown.
                    if (ex.HResult != ComHresult.FromWin32(ErrorObjectAlreadyExists))
                    {
                        throw;
                    }

                    // The early return skips the modification report below, because this handler
                    // did not create the object.
                    propValue = FetchPropertyValue((IAdmObject)extendingObj);
                    if (string.IsNullOrEmpty(propValue))
                    {
                        throw;
                    }

                    return new object[] { propValue };
                }

                propValue = logObject.ObjectInfo.Path.DN;

                // report that the property was changed here,
                // e.g. when the source and the Log of the Rule have been renamed/moved and this property
                // changed the value
                PropertyModification reportModification =
                    new PropertyModification(this.PropertyName, ADSTYPEENUM.ADSTYPE_DN_STRING,
                    ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE, propValue);
                // The new DN is written back to the extending object so that later reads find it
                // without creating a second log.
                context.ExtendingObject.ModifyObjectInDirectory(
                    new PropertyModification[] { reportModification });
            }

            return new object[] { propValue };
        }

        /// <summary>
        /// Fetches the value of <see cref="PropertyName"/> from the given object.
        /// Returns null if the property value not found.
        /// </summary>
        /// <param name="extendingObj">
        /// The object to read the property from.
        /// </param>
        private string FetchPropertyValue(IAdmObject extendingObj)
        {
            // A base-scope search on the object itself that reads one attribute and never follows
            // referrals.
            DirectorySearcher searcher = new DirectorySearcher();
            searcher.SearchParameters.BaseObjectPath = extendingObj.ObjectInfo.Path;
            searcher.SearchParameters.Filter = "(objectClass=*)";
            searcher.SearchParameters.SearchScope = ADS_SCOPEENUM.ADS_SCOPE_BASE;
            searcher.SearchParameters.PropertiesToLoad.Add(this.PropertyName);
            searcher.SearchParameters.ReferralChasing = ADS_CHASE_REFERRALS_ENUM.ADS_CHASE_REFERRALS_NEVER;

            AdmSearchResult[] srs;
            using (ISearchResultIterator iterator = searcher.ExecuteSearch())
            {
                srs = ((IAdmSearchResultIterator)iterator).FetchAll();
            }

            // Null is returned when the object is not found or the attribute is not set.
            if (srs.Length == 0)
            {
                return null;
            }

            if (!srs[0].Properties.Contains(this.PropertyName))
            {
                return null;
            }

            return (string)srs[0].Properties[this.PropertyName].Value;
        }
    }
}
