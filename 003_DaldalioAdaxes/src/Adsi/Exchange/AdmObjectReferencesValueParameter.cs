/*
 * Holds a multi-valued Exchange parameter whose value is an
 * AdmObjectReferenceModificationCollection of operation and reference pairs. Each item is
 * serialized to its string form and rebuilt from it, and rebuilt references are registered in the
 * context. The public Value property copies the collection in both directions. ValueInternal
 * exposes the stored instance itself. CreateEmptyCollection supplies the concrete collection type.
 */
using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.DataTypes;
using Daldalio.Adaxes.Utils.ValueReferences;
using System.DirectoryServices.Protocols;
using Daldalio.Adaxes.Interop.Adsi.Exchange;

namespace Daldalio.Adaxes.Adsi.Exchange
{
	/// <summary>
	/// A multi-valued Exchange parameter with multivalued AdmObjectReference values. 
	/// </summary>
	/// <threadsafety static="true" instance="false"/>
	[Serializable]
	internal class AdmObjectReferencesValueParameter : MultiValuedExchangeParameter<AdmObjectReference>
	{
		/// <summary>
		/// Creates a new instance of the class.
		/// </summary>
		/// <param name="directoryPropertyName">See <see cref="SingleValueExchangeParameter.DirectoryPropertyName"/>.</param>
		/// <exception cref="ArgumentNullException">If <paramref name="directoryPropertyName"/> is <see langword="null"/>.</exception> 
		public AdmObjectReferencesValueParameter(string directoryPropertyName)
			: base(directoryPropertyName)
		{
		}

		protected override string ConvertItemToPropertyListValue(object itemValue, PropertyListSerializationContext context)
		{
			return ((AdmObjectReference)itemValue).Serialize();
		}

		protected override object ConvertPropertyListValueToItem(string propertyListValue, PropertyListSerializationContext context)
		{
			// Both arguments are checked first, so a null context or item fails with
			// ArgumentNullException before any reference is built or registered.
			if (context == null)
				throw new ArgumentNullException("context");
			if (propertyListValue == null)
				throw new ArgumentNullException("propertyListValue");

			// Deserialize the reference and remember it in the context.
			AdmObjectReference objectReference = new AdmObjectReference(propertyListValue);
			context.DeserializedObjectReferences.Add(objectReference);

			return objectReference;			
		}

		#region ExchangeParameter Members.

		protected override object ResolveValueReferencesInValue
			(object item, ResolveValueReferenceContext context, string parameterDisplayNameArg, List<string> warnings)
		{
			// Resolution runs per item, with a resolver created for AdmObjectReference.
			return ExchangeParameterValueReferenceResolver.Create(
				typeof(AdmObjectReference)
			).ResolveValueReferences(item, context, parameterDisplayNameArg, warnings);
		}

		protected override MultiValuedParameterModificationCollection<AdmObjectReference> CreateEmptyCollection()
		{
			return new AdmObjectReferenceModificationCollection();
		}
		
		#endregion ExchangeParameter Members.
		#region IMultiValuedExchangeParameter Members (public). 

		public IAdmObjectReferenceModificationCollection Value
		{
			get
			{
				AdmObjectReferenceModificationCollection source = this.ValueInternal;
				AdmObjectReferenceModificationCollection result;
				if (source != null)
				{
					// A clone is returned, so edits made through the interface reach the parameter
					// only when the collection is assigned back through the setter.
					result = (AdmObjectReferenceModificationCollection)source.Clone();
				}
				else
				{
					// The fresh collection gets OverrideOldValues set to true. It is not stored,
					// so the parameter stays unset until the setter is called.
					result = new AdmObjectReferenceModificationCollection();
					result.OverrideOldValues = true;
				}
				return result;
			}
			set
			{
				if (value == null)
				{
					this.ValueInternal = null;
				}
				else
				{
					// The argument is cast to the concrete class, so any other
					// IAdmObjectReferenceModificationCollection implementation throws
					// InvalidCastException. The clone keeps later changes to the caller's object
					// out of the parameter.
					AdmObjectReferenceModificationCollection newCollection =
						(AdmObjectReferenceModificationCollection)((AdmObjectReferenceModificationCollection)value).Clone();

					this.ValueInternal = newCollection;
				}
			}
		}

		public AdmObjectReferenceModificationCollection ValueInternal
		{
			get
			{
				// Unlike Value, this returns and stores the collection instance itself, without
				// copying.
				return (AdmObjectReferenceModificationCollection)this.GetValue();
			}
			set
			{
				this.SetValue(value);
			}
		}

		#endregion IMultiValuedExchangeParameter Members (public). 
	}
}
