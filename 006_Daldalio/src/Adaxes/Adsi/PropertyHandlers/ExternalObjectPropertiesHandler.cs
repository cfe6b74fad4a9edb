/*
 * Helpers for handlers that expose another object's properties on the target. They find the user
 * behind the request and read a property entry from another object. They copy that entry onto the
 * target under a new name, and check or reset a set of property names in a property list.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Interop.Adsi.Management;
using Daldalio.Adaxes.Interop.Adsi.Cache;

namespace Daldalio.Adaxes.Adsi.PropertyHandlers
{
    internal abstract class ExternalObjectPropertiesHandler : CustomPropertyHandler
    {
        /// <summary>
        /// Uses the mobile number property name from the SmsSender settings, or "mobile" when that
        /// name is null or empty.
        /// </summary>
        protected static string GetMobilePropertyName()
        {
            var params_ = new Daldalio.Adaxes.Utils.SmsSender();
            var mobilePropName = params_.MobileNumberPropertyName;
            if (string.IsNullOrEmpty(mobilePropName))
            {
                mobilePropName = "mobile";
            }
            return mobilePropName;
        }

        /// <summary>
        /// The initiator is the user of the access token in the object's client context. The result
        /// is null when there is no object or no client context.
        /// </summary>
        protected static IAdmObject GetInitiator(IAdmObject admObject)
        {
            if (admObject == null)
            {
                return null;
            }

            var connectorContext = admObject.ObjectInfo.ClientContext;
            if (connectorContext == null)
            {
                return null;
            }

            var user = connectorContext.AccessToken.GetUser();
            return user;
        }

        protected static bool DoesAnyPropertyExist(AdmPropertyList propertyList, IEnumerable<string> properties)
        {
            foreach (var curentProp in properties)
            {
                if (propertyList.ContainsEntry(curentProp))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns null for a null object or an empty name, and also when Item throws a
        /// COMException.
        /// </summary>
        protected virtual IADsPropertyEntry GetExternalObjProperty(IAdmObject externalObject, string externalObjectPropertyName)
        {
            if (externalObject == null)
            {
                return null;
            }

            if (string.IsNullOrEmpty(externalObjectPropertyName))
            {
                return null;
            }

            var externalPropertyList = (IADsPropertyList)externalObject;
            try
            {
                return (IADsPropertyEntry)externalPropertyList.Item(externalObjectPropertyName);
            }
            catch (COMException)
            {
                return null;
            }
        }

        /// <summary>
        /// The fetched entry itself is renamed and stored on the target without a copy, so the
        /// target ends up holding that entry under currentObjPropertyName. When no entry is found,
        /// the target is left unchanged.
        /// </summary>
        protected void FetchExternalObjectPropertyValue(IAdmObject externalObject, ReadPropertiesContext context,
            string externalObjectPropertyName, string currentObjPropertyName)
        {
            var entry = GetExternalObjProperty(externalObject, externalObjectPropertyName);
            if (entry != null)
            {
                entry.Name = currentObjPropertyName;
                context.TargetObject.PropertyList.SetEntryWithoutCloning(entry);
            }
        }

        protected static void RemoveAllProperties(AdmPropertyList propertyList, IEnumerable<string> properties)
        {
            foreach (var curentProp in properties)
            {
                if (propertyList.ContainsEntry(curentProp))
                {
                    propertyList.ResetPropertyItem(curentProp);
                }
            }
        }
    }
}
