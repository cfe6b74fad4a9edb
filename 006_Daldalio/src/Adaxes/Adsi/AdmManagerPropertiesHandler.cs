using System;
using System.Collections.Generic;
using System.Linq;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Cache;

namespace Daldalio.Adaxes.Adsi
{
    /// <summary>
    ///   Handles virtual properties of manager.
    /// </summary>
    internal class AdmManagerPropertiesHandler : ExternalObjectPropertiesHandler
    {
        /// <summary>
        /// These seven names are the only ones PrepareRead claims; each must also be mapped in
        /// IsManagerVirtualProperty, or ReadProperties silently skips it.
        /// </summary>
        private static readonly string[] virtualProperties = new[]
        {
            "adm-ManagerEmail",
            "adm-ManagerFirstName",
            "adm-ManagerLastName",
            "adm-ManagerFullName",
            "adm-ManagerUserName",
            "adm-ManagerMobile",
            "adm-ManagerPhone",
        };

        #region ---- Overrides of CustomPropertyHandler methods ----

        /// <summary>
        ///   See <see cref="CustomPropertyHandler.PrepareRead" />.
        /// </summary>
        public override void PrepareRead(ReadPropertiesContext context)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            // Stays null unless some virtual property was requested, so no state is saved and
            // ReadProperties exits early.
            List<string> propertiesToProcess = null;

            foreach (string virtualProperty in virtualProperties)
            {
                // Matching follows the comparer of ExplicitlyRequestedProperties, while
                // IsManagerVirtualProperty always ignores case.
                if (context.ExplicitlyRequestedProperties.ContainsKey(virtualProperty))
                {
                    // store property name to process it in ReadProperties method
                    if (propertiesToProcess == null)
                    {
                        propertiesToProcess = new List<string>();
                    }
                    propertiesToProcess.Add(virtualProperty);

                    // since we are processing this property, we should remove it from the requested properties list of the target object
                    context.ExplicitlyRequestedProperties.Remove(virtualProperty);
                }
            }

            // Saving state only when something matched keeps ReadProperties from binding to the
            // manager for requests that never asked for manager data.
            if (propertiesToProcess != null)
            {
                // ReadProperties will be called
                // store list of properties to process in the context to use it in ReadProperties method
                context.SaveCustomPropertyHandlerState(this, propertiesToProcess);
            }
        }

        /// <summary>
        ///   See <see cref="CustomPropertyHandler.ReadProperties" />.
        /// </summary>
        public override void ReadProperties(ReadPropertiesContext context)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            // An unbound target has no stored manager attribute to look up, so nothing is read.
            if (!context.TargetObject.ObjectInfo.Bound)
            {
                return;
            }

            // if there's nothing to process we can exit
            List<string> propertiesToProcess = (List<string>)context.LoadCustomPropertyHandlerState(this);
            if (propertiesToProcess == null)
            {
                return;
            }

            // get manager object
            IAdmObject managerObject = GetObjectManager(context.TargetObject);
            // No manager set, or the manager could not be bound; the virtual properties are left
            // absent rather than empty.
            if (managerObject == null)
            {
                return;
            }

            // build dictionary with all properties that we need to fetch
            var virtualPropToManagerProp = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (string virtualPropertyName in propertiesToProcess)
            {
                string managerPropertyName;
                if (IsManagerVirtualProperty(virtualPropertyName, out managerPropertyName))
                {
                    virtualPropToManagerProp.Add(virtualPropertyName, managerPropertyName);
                }
            }

            // Only reachable if a saved name has no mapping in IsManagerVirtualProperty.
            if (virtualPropToManagerProp.Count == 0)
            {
                // something wrong, but we can exit and do nothing
                return;
            }

            // get real object properties
            managerObject.GetInfoEx(virtualPropToManagerProp.Values.ToArray(), 0);

            // fetch all needed properties
            foreach (var virtualAndManagerProp in virtualPropToManagerProp)
            {
                // Each manager value is copied into the target's property list under the virtual
                // name.
                FetchExternalObjectPropertyValue(managerObject, context, virtualAndManagerProp.Value, virtualAndManagerProp.Key);
            }
        }

        /// <summary>
        ///   See <see cref="CustomPropertyHandler.PrepareWrite" />.
        /// </summary>
        public override void PrepareWrite(WritePropertiesContext context)
        {
            // nothing to do for these properties
        }

        /// <summary>
        ///   See <see cref="CustomPropertyHandler.WriteProperties" />.
        /// </summary>
        public override void WriteProperties(WritePropertiesContext context)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            // remove virtual properties from target objects' properties if assigning manager
            if (context.OriginalPropertiesToWrite.ContainsKey("manager"))
            {
                // Once "manager" is being written, cached values describe the old manager and are
                // dropped so the next read fetches the new one.
                RemoveAllProperties(context.TargetObject.PropertyList, virtualProperties);
            }
        }

        #endregion ---- Overrides of CustomPropertyHandler methods ----

        /// <summary>
        /// Comparison ignores case; returns false with a null out value for any unknown name.
        /// </summary>
        public static bool IsManagerVirtualProperty(string propertyName, out string managerProperty)
        {
            if (StringComparer.OrdinalIgnoreCase.Equals("adm-ManagerEmail", propertyName))
            {
                managerProperty = "mail";
                return true;
            }

            if (StringComparer.OrdinalIgnoreCase.Equals("adm-ManagerFirstName", propertyName))
            {
                managerProperty = "givenName";
                return true;
            }

            if (StringComparer.OrdinalIgnoreCase.Equals("adm-ManagerLastName", propertyName))
            {
                managerProperty = "sn";
                return true;
            }

            if (StringComparer.OrdinalIgnoreCase.Equals("adm-ManagerFullName", propertyName))
            {
                managerProperty = "cn";
                return true;
            }

            if (StringComparer.OrdinalIgnoreCase.Equals("adm-ManagerUserName", propertyName))
            {
                managerProperty = "userPrincipalName";
                return true;
            }

            if (StringComparer.OrdinalIgnoreCase.Equals("adm-ManagerMobile", propertyName))
            {
                // The mobile attribute is configurable, so it is resolved on each call instead of
                // being fixed.
                managerProperty = GetMobilePropertyName();
                return true;
            }

            if (StringComparer.OrdinalIgnoreCase.Equals("adm-ManagerPhone", propertyName))
            {
                managerProperty = "telephoneNumber";
                return true;
            }

            managerProperty = null;
            return false;
        }
    }
}
