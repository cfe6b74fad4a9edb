/*
 * Holds one AdmObjectReference as the value of a single-valued Exchange parameter tied to a
 * directory property. Values cross the public boundary as copies: the Value getter and setter both
 * clone. ValueInternal reads and writes the stored instance through GetValue and SetValue.
 * Property-list serialization turns a reference into its serialized string and back, recording
 * each rebuilt reference in the context. Subclasses can swap the concrete reference type through
 * the virtual CloneObjectReference and CreateFromIdentifier hooks.
 */
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.DataTypes;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Utils.ValueReferences;
using System;
using System.Collections.Generic;

namespace Daldalio.Adaxes.Adsi.Exchange
{
	/// <summary>
	/// A single-valued Exchange parameter with AdmObjectReference values. 
	/// </summary>
	/// <threadsafety static="true" instance="false"/>
	[Serializable]
	internal class AdmObjectReferenceValueParameter : SingleValueExchangeParameter
	{
		/// <summary>
		/// Creates a new instance of the class.
		/// </summary>
		/// <param name="directoryPropertyName">See <see cref="SingleValueExchangeParameter.DirectoryPropertyName"/>.</param>
		/// <exception cref="ArgumentNullException">If <paramref name="directoryPropertyName"/> is <see langword="null"/>.</exception> 
		public AdmObjectReferenceValueParameter(string directoryPropertyName)
			: base(directoryPropertyName)
		{
		}

		#region Value Serialization.
		
		protected override object ConvertToPropertyListValue(object value, PropertyListSerializationContext context)
		{
			return ((AdmObjectReference)value).Serialize();
		}

		protected override object ConvertFromPropertyListValue(object propertyListValue, PropertyListSerializationContext context)
		{
			// Goes through CreateFromIdentifier rather than the constructor, so a subclass's
			// reference type is used. Adding the result to DeserializedObjectReferences leaves it
			// in the context for code that runs after deserialization.
			AdmObjectReference objectReference = CreateFromIdentifier((string)propertyListValue);
			context.DeserializedObjectReferences.Add(objectReference);
			return objectReference;
		}

		#endregion Value Serialization.
		#region Default Value Serialization.

		/// <summary>
		/// No default value is kept: both directions yield null whatever the input.
		/// </summary>
		protected override string SerializeDefaultValue(object defaultValueToSerialize)
		{
			return null;
		}

		protected override object DeserializeDefaultValue(string serializedDefaultValue)
		{
			return null;
		}

		protected override object ResolveValueReferences
			(object valueToResolve, ResolveValueReferenceContext context, string parameterDisplayNameArg, List<string> warnings)
		{
			// A resolver built for AdmObjectReference does the work, the same one the multi-valued
			// parameter uses per item.
			return ExchangeParameterValueReferenceResolver.Create(typeof(AdmObjectReference)
			).ResolveValueReferences(valueToResolve, context, parameterDisplayNameArg, warnings);
		}
		
		#endregion Default Value Serialization.

		#region IAdmObjectReferenceValueParameter Members.

		public IAdmObjectReference Value
		{
			get
			{
				AdmObjectReference objectReference = ValueInternal;
				// Returns a clone, so callers cannot change the stored reference; an unset value
				// comes back as null.
				return objectReference == null ? null : CloneObjectReference(objectReference);
			}
			set
			{
				if (value == null)
				{
					// Null goes straight to SetValue, skipping ValueInternal. An override of that
					// virtual setter therefore only ever sees non-null references.
					SetValue(null);
				} 
				else
				{
					ValueInternal = CloneObjectReference(value);
				}
			}
		}

		#endregion IAdmObjectReferenceValueParameter Members.

		#region Internal helpers.

		internal virtual AdmObjectReference ValueInternal
		{
			get
			{
				return (AdmObjectReference)GetValue();
			}
			set
			{
				SetValue(value);
			}
		}
		
		protected virtual AdmObjectReference CloneObjectReference(IAdmObjectReference source)
		{
			return new AdmObjectReference(source);
		}

		protected virtual AdmObjectReference CreateFromIdentifier(string identifier)
		{
			return new AdmObjectReference(identifier);
		}
		
		#endregion Internal helpers.
	}
}
