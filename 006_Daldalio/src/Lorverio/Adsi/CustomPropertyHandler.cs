using System;
using System.Collections.Generic;

using Daldalio.Lorverio.Interop.Adsi.Cache;

namespace Daldalio.Lorverio.Adsi
{
	public abstract class CustomPropertyHandler
	{
		/// <summary>
		/// Initializes a new instance of the CustomPropertyHandler class.
		/// </summary>
		protected CustomPropertyHandler()
		{
		}
		
		/// <summary>
		/// Processes properties requested for reading before the read operation
		/// is performed.
		/// </summary>
		/// <param name="context">Read operation context.</param>
		/// <remarks>
		/// This method gets called for each object that is to be read, before
		/// the objects are actually read. At this stage the context gives intimate
		/// knowledge of the read operation. The contract of the method is:
		/// * A common property handler can move certain properties between the context's
		///   collections of explicitly and implicitly requested properties.
		/// * A custom property handler can move certain properties between the context's
		///   target object and the context's extending object request collections.
		/// Then the objects get read from Active Directory and the
		/// <see cref="ReadProperties(ReadPropertiesContext)"/> methods are invoked to
		/// assign values to custom properties.
		/// </remarks>
		public abstract void PrepareRead(ReadPropertiesContext context);

		/// <summary>
		/// Processes properties requested for reading after the read operation
		/// has been performed.
		/// </summary>
		/// <param name="context">Read operation context.</param>
		/// <remarks>
		/// This method gets called for each object that was just read, in order
		/// to assign custom properties values to those objects. The method can
		/// use the result of the read operation for reading values of the source
		/// properties from the context's <see cref="ReadPropertiesContext.ExtendingObjectSearchResult"/>
		/// object. The method should update the context's <see cref="ReadPropertiesContext.TargetObject"/>
		/// object to reflect the changes in its custom properties values. Note,
		/// that the update must occur only when <see cref="ReadPropertiesContext.TargetObject"/>
		/// contains the values of the properties the object handles (the values
		/// are requested), otherwise unmanaged data marshaling may fail about
		/// inconsistent data types in the property cache and its memory blocks.
		/// In other words, the method should check explicitly requested and/or
		/// implicitly requested (for the read operation as a whole) properties
		/// before saving the changes to the target object.
		/// </remarks>
		public abstract void ReadProperties(ReadPropertiesContext context);

		/// <summary>
		/// Processes the context before the write operation is performed.
		/// </summary>
		/// <param name="context">Write operation context.</param>
		/// <remarks>
		/// This method gets called prior to the write operation does anything,
		/// to the same object which is to be written. In this method, properties
		/// that are handled by a custom property handler should be removed from
		/// the context (operation parameters), after which new operation parameters
		/// should be created to write those removed values. To create new parameters,
		/// the custom property handler should use the context's <see cref="WritePropertiesContext.ExtendingObject"/>
		/// object. The custom property handler should save the removed and/or
		/// added (to the newly created) operation parameters to the context state
		/// using <see cref="WritePropertiesContext.SaveCustomPropertyHandlerState"/>, so
		/// that the parameters could be added back to the context in the method
		/// <see cref="WriteProperties(WritePropertiesContext)"/>.
		/// </remarks>
		public abstract void PrepareWrite(WritePropertiesContext context);

		/// <summary>
		/// Writes custom property values to an extending object after the write
		/// operation is performed.
		/// </summary>
		/// <param name="context">Write operation context.</param>
		/// <remarks>
		/// The method gets called after the write operation performs the main job.
		/// In this method, the custom property handler should write property
		/// modifications saved into the context by the method <see cref="PrepareWrite(WritePropertiesContext)"/>
		/// to the target object's extending object.
		/// </remarks>
		public abstract void WriteProperties(WritePropertiesContext context);

		protected static AdsPropertyEntry ConvertToPropertyListEntry(AdmSearchResultProperty searchResultProperty)
		{
			if (searchResultProperty == null)
			{
				throw new ArgumentNullException("searchResultProperty");
			}

			// A single type lookup is used for every value, so all values of the property are
			// converted as the same ADS type.
			AdsType adsType = AdsType.GetAdsType(searchResultProperty.AdsType);
			// Sized to the value count ahead of time; a property with no values yields an entry
			// with an empty value array.
			List<object> adsValues = new List<object>(searchResultProperty.Values.Count);

			foreach (object nativeValue in searchResultProperty.Values)
			{
				object adsValue = adsType.ConvertToPropertyCache(nativeValue);
				adsValues.Add(adsValue);
			}

			// ADS_PROPERTY_UPDATE replaces the values in the target's property cache instead of
			// appending to them, so repeated reads do not build up duplicates.
			AdsPropertyEntry listEntry = new AdsPropertyEntry(
				searchResultProperty.Name, searchResultProperty.AdsType,
				ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE,
				adsValues.ToArray()
				);
			return listEntry;
		}
	}
}
