/*
 * Carries shared state through one conversion between parameters and a property list. It holds the
 * property list, fixed at construction, and a list of object references that starts empty.
 */
namespace Daldalio.Adaxes.Adsi.Exchange
{
	using System.Collections.Generic;

	internal class PropertyListSerializationContext
	{
		private readonly IExchangeParametersPropertyList propertyList;
		private readonly List<AdmObjectReference> deserializedObjectReferences;

		public PropertyListSerializationContext(IExchangeParametersPropertyList propertyList)
		{
			this.propertyList = propertyList;
			this.deserializedObjectReferences = new List<AdmObjectReference>();
		}

		public IExchangeParametersPropertyList PropertyList
		{
			get
			{
				return this.propertyList;
			}
		}

		/// <summary>
		/// Returns the same list instance on every call, so callers add collected references to it
		/// directly.
		/// </summary>
		public List<AdmObjectReference> DeserializedObjectReferences
		{
			get
			{
				return this.deserializedObjectReferences;
			}
		}
	}
}
