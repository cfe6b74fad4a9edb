using System.Collections.Generic;
using System;
using System.ComponentModel;
using System.Globalization;
using System.Web.UI;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Web.UI.Common
{
    /// <summary>
    /// Base class for building ASP.NET AJAX script descriptors. It reads TypeDescriptor metadata on
    /// a server control, checks required properties and copies client-marked properties into the
    /// descriptor.
    /// </summary>
    internal abstract class ScriptDescriptorBuilder
    {
        private Control control;
        private ControlResolver controlResolver;

        /// <summary> List of not serializable properties by name. </summary>
        private List<string> notSerializableProperties;

        /// <summary> Create new instance of <see cref="ScriptDescriptorBuilder"/> class. </summary>
        /// <param name="control">Control which need to be build <see cref="ScriptDescriptor"/>.</param>
        /// <exception cref="ArgumentNullException"><paramref name="control"/> is null.</exception>
        protected ScriptDescriptorBuilder(Control control)
        {
            if (control == null)
                throw new ArgumentNullException("control");

            this.control = control;
            // The list starts empty and nothing in this class adds to it, so every client property
            // is rendered unless a subclass adds names.
            this.notSerializableProperties = new List<string>();
            this.controlResolver = new ControlResolver(control);
        }

        /// <summary> ControlResolver for the current control. </summary>
        public ControlResolver ControlResolver
        {
            get { return this.controlResolver; }
        }

        /// <summary> Control. </summary>
        protected Control Control
        {
            get { return this.control; }
        }

        /// <summary> Ensure <see cref="Control"/> is valid for build <see cref="ScriptDescriptor"/>. </summary>
        /// <remarks> In additional, method validate attributes of the control for generating null values. </remarks>
        /// <exception cref="InvalidOperationException"> Required control property not specified. </exception>
        public virtual void EnsureControlIsValid()
        {
            foreach (PropertyDescriptor prop in TypeDescriptor.GetProperties(Control))
            {
                if (prop.Attributes[typeof(RequiredPropertyAttribute)] != null)
                {
                    // A property counts as missing when its value is null, or when
                    // ShouldSerializeValue says it still holds its default value.
                    if ((prop.GetValue(Control) == null) ||
                        (!prop.ShouldSerializeValue(Control)))
                    {
                        string errorMessage = ExceptionHelper.FormatMessage(
                            global::Resources.Strings.ErrorRequiredPropertyEmptyTemplate,
                            prop.Name, control.GetType());
                        throw new InvalidOperationException(errorMessage);
                    }
                }
            }
        }

        /// <summary>Render descriptor attributes.</summary>
        public virtual void RenderDescriptorAttributes(ScriptComponentDescriptor descriptor)
        {
            foreach (PropertyDescriptor prop in TypeDescriptor.GetProperties(control))
            {
                // Check is ClientPropertyAttribute specified at the property
                ClientPropertyAttribute attr = (ClientPropertyAttribute)(prop.Attributes[typeof(ClientPropertyAttribute)]);
                // Only properties marked with ClientPropertyAttribute are sent to the client. Null
                // results from SerializeProperty are skipped, so the client keeps its own
                // defaults.
                if ((attr != null) && !notSerializableProperties.Contains(prop.Name))
                {
                    object propValue = SerializeProperty(prop);
                    if (propValue != null)
                    {
                        string propName = prop.Name;
                        ClientPropertyNameAttribute propNameAttr = (ClientPropertyNameAttribute)
                            prop.Attributes[typeof(ClientPropertyNameAttribute)];
                        if (propNameAttr != null)
                        {
                            propName = propNameAttr.PropertyName;
                        }

                        IDReferencePropertyAttribute idRef = (IDReferencePropertyAttribute)
                            (prop.Attributes[typeof(IDReferencePropertyAttribute)]);
                        // An ID reference is changed to the client ID of the control it names. If
                        // the control cannot be resolved, the raw ID is sent as it is.
                        if (idRef != null)
                        {
                            // the serialized value is the ID
                            propValue = GetClientID((string)propValue);
                        }

                        // Element references are added as element properties, which the client
                        // resolves to DOM elements by ID.
                        if (prop.Attributes[typeof(ElementReferenceAttribute)] != null)
                        {
                            // the serialized value is the ID
                            descriptor.AddElementProperty(propName, (string)propValue);
                        }
                        else
                        {
                            // the serialized value is the actual value to be added
                            descriptor.AddProperty(propName, propValue);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Get client component type.
        /// </summary>
        /// <remarks>
        /// Method checks the ClientSCriptComponentAttribute is applied to the control.
        /// <see cref="ClientScriptComponentTypeAttribute"/>
        /// </remarks>
        /// <exception cref="InvalidOperationException"><see cref="ClientScriptComponentTypeAttribute"/> is not applied control.</exception>
        /// <returns></returns>
        protected virtual string GetClientComponentType()
        {
            ClientScriptComponentTypeAttribute attr = (ClientScriptComponentTypeAttribute)
                TypeDescriptor.GetAttributes(control)[typeof(ClientScriptComponentTypeAttribute)];

            // Every control built by these builders needs ClientScriptComponentTypeAttribute, or
            // the build fails here.
            if (attr == null)
            {
                string errorMessage = ExceptionHelper.FormatMessage(
                    global::Resources.Strings.ErrorAttributeMustAppliedTemplate,
                    typeof(ClientScriptComponentTypeAttribute).FullName, Control.GetType().FullName);
                throw new InvalidOperationException(errorMessage);
            }

            return attr.ComponentType;
        }

        /// <summary>
        /// Serialize property (for encode the property of the control to JavaScript value).
        /// </summary>
        protected virtual object SerializeProperty(PropertyDescriptor prop)
        {
            if (prop == null)
                return null;

            object propValue = prop.GetValue(Control);
            if (propValue == null)
                return null;

            if (!prop.ShouldSerializeValue(Control))
                return null;

            // Types other than primitives and enums, strings included, go through the type
            // converter with the invariant culture. Primitives and enums are passed as they are,
            // so the client sees numbers and booleans rather than strings.
            bool propToString = (!prop.PropertyType.IsPrimitive) && (!prop.PropertyType.IsEnum);
            if (propToString)
            {
                // Use the type converter to serialize the property value
                TypeConverter converter = prop.Converter;
                propValue = converter.ConvertToString(null, CultureInfo.InvariantCulture, propValue);
            }
            // A string marked with UrlPropertyAttribute is resolved to a client URL, for example
            // "~/x.aspx" becomes a path relative to the page.
            if ((prop.PropertyType == typeof(string)) && (prop.Attributes[typeof(UrlPropertyAttribute)] != null))
            {
                propValue = Control.ResolveClientUrl((string)propValue);
            }

            return propValue;
        }

        /// <summary> Resolve control ID. </summary>
        /// <param name="controlID">Control ID for resolving.</param>
        private string GetClientID(string controlID)
        {
            Control ctrl = ControlResolver.Resolve(controlID);
            if (ctrl != null)
            {
                return ctrl.ClientID;
            }
            else
            {
                return controlID;
            }
        }
    }
}
