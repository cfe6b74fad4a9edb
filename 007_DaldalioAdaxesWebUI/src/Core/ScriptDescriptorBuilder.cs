/*
 * Turns a server control's attribute-marked properties into script descriptor entries. Subclasses
 * call EnsureControlIsValid, then GetClientComponentType to name the client type, then
 * RenderDescriptorAttributes, which passes each ClientProperty through SerializeProperty and, for
 * ID references, through the ControlResolver made for the control. Values equal to their declared
 * defaults are left out, so the client side keeps its own defaults.
 */
using System;
using System.Web.UI;
using System.ComponentModel;
using System.Collections.Generic;
using System.Globalization;
using Resources;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Web.UI.Core
{
	abstract class ScriptDescriptorBuilder
	{
		private Control control;
		private ControlResolver controlResolver;
		/// <summary>
		/// Names in this list are skipped by RenderDescriptorAttributes; nothing in this class adds
		/// to it.
		/// </summary>
		private List<string> notSerializableProperties;

		protected ScriptDescriptorBuilder(Control control)
		{
			if(control == null)
			{
				throw new ArgumentNullException("control");
			}

			this.control = control;
			notSerializableProperties = new List<string>();
			controlResolver = new ControlResolver(control);
		}

		public ControlResolver ControlResolver
		{
			get
			{
				return controlResolver;
			}
		}

		protected Control Control
		{
			get
			{
				return control;
			}
		}

		public virtual void EnsureControlIsValid()
		{
			foreach(PropertyDescriptor property in TypeDescriptor.GetProperties(Control))
			{
				if(property.Attributes[typeof(RequiredPropertyAttribute)] != null)
				{
					// With a DefaultValue attribute, a value equal to the default counts as unset,
					// so a required property left at its default fails here just as null does.
					if(property.GetValue(Control) == null || !property.ShouldSerializeValue(Control))
					{
						string message = Strings.ErrorRequiredPropertyEmptyTemplate;
						message = ExceptionHelper.FormatMessage(message, property.Name, control.GetType());
						throw new InvalidOperationException(message);
					}
				}
			}
		}

		public virtual void RenderDescriptorAttributes(ScriptComponentDescriptor descriptor)
		{
			foreach(PropertyDescriptor property in TypeDescriptor.GetProperties(control))
			{
				ClientPropertyAttribute clientPropertyAttribute =
					(ClientPropertyAttribute)property.Attributes[typeof(ClientPropertyAttribute)];

				if(clientPropertyAttribute == null || notSerializableProperties.Contains(property.Name))
				{
					continue;
				}

				object value = SerializeProperty(property);

				// Null means the property is unset or equal to its default, so no entry is added.
				if(value == null)
				{
					continue;
				}

				string propertyName = property.Name;

				ClientPropertyNameAttribute nameAttribute =
					(ClientPropertyNameAttribute)property.Attributes[typeof(ClientPropertyNameAttribute)];

				if(nameAttribute != null)
				{
					propertyName = nameAttribute.PropertyName;
				}

				IDReferencePropertyAttribute idReferenceAttribute =
					(IDReferencePropertyAttribute)property.Attributes[typeof(IDReferencePropertyAttribute)];

				// A server control ID is replaced with the resolved control's ClientID;
				// SerializeProperty has already turned non-primitive values into strings.
				if(idReferenceAttribute != null)
				{
					value = GetClientID((string)value);
				}

				// Element references are added so the client receives the DOM element with that ID
				// rather than the string.
				if(property.Attributes[typeof(ElementReferenceAttribute)] != null)
				{
					descriptor.AddElementProperty(propertyName, (string)value);
				}
				else
				{
					descriptor.AddProperty(propertyName, value);
				}
			}
		}

		protected virtual string GetClientComponentType()
		{
			ClientScriptComponentTypeAttribute componentTypeAttribute =
				(ClientScriptComponentTypeAttribute)TypeDescriptor.GetAttributes(control)[
					typeof(ClientScriptComponentTypeAttribute)];

			if(componentTypeAttribute == null)
			{
				string message = Strings.ErrorAttributeMustAppliedTemplate;
				message = ExceptionHelper.FormatMessage(message,
					typeof(ClientScriptComponentTypeAttribute).FullName, Control.GetType().FullName);
				throw new InvalidOperationException(message);
			}

			return componentTypeAttribute.ComponentType;
		}

		protected virtual object SerializeProperty(PropertyDescriptor prop)
		{
			if(prop == null)
			{
				return null;
			}

			object value = prop.GetValue(Control);

			if(value == null)
			{
				return null;
			}

			if(!prop.ShouldSerializeValue(Control))
			{
				return null;
			}

			// Primitives and enums pass through; everything else, strings, DateTime and decimal
			// included, goes through the property's TypeConverter with the invariant culture, so
			// the text does not depend on the request's culture.
			if(!prop.PropertyType.IsPrimitive && !prop.PropertyType.IsEnum)
			{
				TypeConverter converter = prop.Converter;
				value = converter.ConvertToString(null, CultureInfo.InvariantCulture, value);
			}

			// URL properties such as "~/x.js" become paths the browser can use from the current
			// request.
			if(prop.PropertyType == typeof(string) && prop.Attributes[typeof(UrlPropertyAttribute)] != null)
			{
				value = Control.ResolveClientUrl((string)value);
			}

			return value;
		}

		private string GetClientID(string controlID)
		{
			Control resolvedControl = ControlResolver.Resolve(controlID);

			if(resolvedControl != null)
			{
				return resolvedControl.ClientID;
			}

			// An ID that matches no control is passed through unchanged.
			return controlID;
		}
	}
}
