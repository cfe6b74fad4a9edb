using System.Collections.Generic;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Adsi
{
    /// <summary>
    /// Base class for handlers of external object properties.
    /// </summary>
    internal abstract class ExternalObjectPropertiesHandler : CustomPropertyHandler
    {
        /// <summary>
        /// Returns mobile property name.
        /// </summary>
        /// <returns>
        /// The name of <see cref="SmsSender.MobileNumberPropertyName"/>
        /// or <c>mobile</c> if the former is <see langword="null"/> or empty.
        ///</returns>
        protected static string GetMobilePropertyName()
        {
            SmsSender sender = new SmsSender();

            string mobileProperyName = sender.MobileNumberPropertyName;
            // An unset or empty configured name falls back to "mobile".
            if (string.IsNullOrEmpty(mobileProperyName))
            {
                mobileProperyName = "mobile";
            }

            return mobileProperyName;
        }

        /// <summary>
        /// Gets current user.
        /// </summary>
        /// <param name="admObject">Admin object.</param>
        /// <returns>Current user or <see langword="null"/> in case of error.</returns>
        protected static IAdmObject GetInitiator(IAdmObject admObject)
        {
            if (admObject == null)
            {
                return null;
            }

            // Without a client context there is no access token to read the user from.
            if (admObject.ObjectInfo.ClientContext == null)
            {
                return null;
            }

            return admObject.ObjectInfo.ClientContext.AccessToken.GetUser();
        }

        /// <summary>
        /// Returns manager of the given object.
        /// </summary>
        /// <param name="admObject">
        /// User object, the manager of which is to be obtained.
        /// Must be bound.
        /// </param>
        /// <returns>
        /// Manager of <paramref name="admObject"/>; returns <see langword="null"/> if something went wrong (e. g. if the manager was deleted).
        /// </returns>
        protected static IAdmObject GetObjectManager(IAdmObject admObject)
        {
            if (admObject == null)
            {
                return null;
            }

            // The manager attribute is reloaded first so the value reflects the directory rather
            // than a stale cache.
            admObject.GetInfoEx(new[] { "manager" }, 0);
            string managerDn = AdsiHelper.GetAttributeValue<string>(admObject, "manager", null);

            if (string.IsNullOrEmpty(managerDn))
            {
                return null;
            }

            AdsPath managerObjectPath = new AdsPath(null, managerDn);

            // A manager DN that cannot be bound, e.g. a deleted manager, gives null instead of an
            // error.
            try
            {
                return AdmObjectBinder.BindToObject(managerObjectPath, null, false, null);
            }
            catch (COMException)
            {
                // ignore if not found
                return null;
            }
        }

        /// <summary>
        /// Checks if any of the given properties is present in the property list.
        /// </summary>
        /// <param name="propertyList">
        ///   <see cref="AdmPropertyList"/> to check.
        /// </param>
        /// <param name="properties">
        /// Properties to check.
        /// </param>
        /// <returns>
        /// <see langword="true"/> if any of the <paramref name="properties"/> is in the <paramref name="propertyList"/>;
        /// otherwise, <see langword="false" />.
        /// </returns>
        protected static bool DoesAnyPropertyExist(AdmPropertyList propertyList, ICollection<string> properties)
        {
            foreach (string property in properties)
            {
                if (propertyList.ContainsEntry(property))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Fetches value of the property from external object.
        /// </summary>
        /// <param name="externalObject">
        /// External object. Can be <see langword="null"/>.
        /// </param>
        /// <param name="context">
        /// Properties read context.
        /// </param>
        /// <param name="externalObjectPropertyName">
        /// Name of the property in the external object. Can be <see langword="null"/>.
        /// </param>
        /// <param name="currentObjPropertyName">
        /// Name of the property in the current object.
        /// </param>
        protected static void FetchExternalObjectPropertyValue(
            IAdmObject externalObject,
            ReadPropertiesContext context,
            string externalObjectPropertyName,
            string currentObjPropertyName)
        {
            if (externalObject == null)
            {
                return;
            }

            // A null or empty name means there is no mapping, so nothing is copied.
            if (string.IsNullOrEmpty(externalObjectPropertyName))
            {
                return;
            }

            IADsPropertyList subordinateObjectPropertyList = (IADsPropertyList)externalObject;

            try
            {
                IADsPropertyEntry externalProperty = (IADsPropertyEntry)subordinateObjectPropertyList.Item(externalObjectPropertyName);
                // The entry is renamed to the target's property name before it is stored without a
                // copy, so the target holds the manager's values under that name.
                externalProperty.Name = currentObjPropertyName;
                context.TargetObject.PropertyList.SetEntryWithoutCloning(externalProperty);
            }
            catch (COMException)
            {
                // ignore
            }
        }

        /// <summary>
        ///   Removes properties from the property list.
        /// </summary>
        /// <param name="propertyList">
        ///   <see cref="AdmPropertyList"/> to remove properties from.
        /// </param>
        /// <param name="properties">
        ///   Properties to remove.
        /// </param>
        protected static void RemoveAllProperties(AdmPropertyList propertyList, ICollection<string> properties)
        {
            foreach (string property in properties)
            {
                if (propertyList.ContainsEntry(property))
                {
                    // Only entries present are reset, so missing names are skipped without error.
                    propertyList.ResetPropertyItem(property);
                }
            }
        }
    }
}
