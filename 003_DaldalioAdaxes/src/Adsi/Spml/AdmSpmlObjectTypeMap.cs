using System;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Collections.Generic;
using System.Collections;
using System.Collections.ObjectModel;

using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Spml;
using Daldalio.Adaxes.Adsi.Utils;

namespace Daldalio.Adaxes.Adsi.Spml
{
	/// <summary>
	/// Provides information about AD object to DSML object mapping.
	/// </summary>
    [Serializable]
	internal class AdmSpmlObjectTypeMap : IAdmSpmlObjectTypeMap, ISerializable
	{
		#region ObjectTypeMapItem Class

		/// <summary>
		/// Items are nested serializable types so that the map's GetObjectData can store them as an
		/// array.
		/// </summary>
		[Serializable] 
		private class ObjectTypeMapItem
		{
			public ObjectTypeMapItem(string propertyValue)
			{
				// The parameter name passed is the value itself, so the exception's ParamName is
				// null or empty here.
				if (string.IsNullOrEmpty(propertyValue))
				{
					throw new ArgumentNullException(propertyValue);
				}

				// The stored form is ADtype:SPMLtype:PSOidProperty; any colon inside a part would
				// change the field count.
				string[] attributes = propertyValue.Split(ObjectTypeMapItem.separator);

				// Exactly three parts are required, so "user:person:" parses with an empty PSO
				// property but "user:person" is rejected.
				if (attributes.Length != 3)
				{
					throw new FormatException();
				}

				this.adType = attributes[0];
				this.spmlType = attributes[1];
				this.psoIdProperty = attributes[2];
			}

			/// <summary>
			/// No validation here, so null or colon-containing parts reach ToPropertyValue and can
			/// produce text the other constructor rejects.
			/// </summary>
			public ObjectTypeMapItem(string adType, string spmlType, string psoIdProperty)
			{
				this.adType = adType;
				this.spmlType = spmlType;
				this.psoIdProperty = psoIdProperty;
			}

			public string AdType
			{
				get
				{
					return adType;
				}
			}

			public string SpmlType
			{
				get
				{
					return spmlType;
				}
			}

			public string PsoIdProperty
			{
				get
				{
					return psoIdProperty;
				}
			}

			/// <summary>
			/// Inverse of the parsing constructor; "user", "person", "uid" gives "user:person:uid".
			/// </summary>
			public string ToPropertyValue()
			{
				return this.AdType + ObjectTypeMapItem.separator 
					+ this.SpmlType + ObjectTypeMapItem.separator 
					+ this.PsoIdProperty;
			}

			const char separator = ':';
			
			private string adType;
			private string spmlType;
			private string psoIdProperty;
		}

		#endregion
        
		#region ObjectTypeMap Class

        [Serializable]
		private class ObjectTypeMap : KeyedCollection<string, ObjectTypeMapItem>
		{
			/// <summary>
			/// The AD type is the key, so the map holds at most one item per AD type; key
			/// comparison uses the default ordinal, case-sensitive string comparer.
			/// </summary>
			protected override string GetKeyForItem(ObjectTypeMapItem item)
			{
				if (item == null)
				{
					throw new ArgumentNullException("item");
				}
				return item.AdType;
			}
		}

		#endregion
        
		#region IAdmSpmlObjectTypeMap Members

		private const string mapItemsKey = "MapItems";

		/// <summary>
		/// HRESULT values are cast unchecked so they fit the signed ErrorCode used by COMException.
		/// </summary>
		private const int errorCodeBadParameter = unchecked((int)0x80005008);
		private const int errorCodePropertyNotFound = unchecked((int)0x8000500D);

		/// <summary>
		/// Initializes a new instance of the
		/// <see cref="AdmSpmlObjectTypeMap"/> class.
		/// </summary>
        public AdmSpmlObjectTypeMap()
        {
        }

		/// <summary>
		/// Initializes a new instance of the
		/// <see cref="AdmSpmlObjectTypeMap"/> class.
		/// </summary>
		/// <param name="info">
		/// 		<see cref="SerializationInfo"/> that contains the data needed 
		/// to serialize or deserialize an object.
		/// 	</param>
		/// <param name="context">
		/// 		<see cref="StreamingContext"/> that contains the source and 
		/// destination of the serialized stream.
		/// 	</param>
		/// <exception cref="ArgumentNullException">
		/// <para><I>info</I> is a null reference.</para>
		/// </exception>
        protected AdmSpmlObjectTypeMap(SerializationInfo info,
                                        StreamingContext context)
        {
            if (info == null)
            {
                throw new ArgumentNullException("info");
            }

            // The order stored by GetObjectData is restored, so indexes seen by GetMappingInfo
            // survive a round trip.
            ObjectTypeMapItem[] items =
                (ObjectTypeMapItem[])info.GetValue(mapItemsKey,typeof(ObjectTypeMapItem[]));

            for (int i = 0; i < items.Length; i++)
            {
                this.map.Add(items[i]);
            }
        }

		/// <summary>
		/// Gets the number of mappings.
		/// </summary>
		/// <remarks>
		/// This read-only property corresponds to the <b>Count</b> property
		/// of the SPML Object Type Maps (<A HREF="#AdmSpmlObjectTypeMap">AdmSpmlObjectTypeMap</A>) object.
		/// </remarks>
		public int Count
		{
            get
            {
                return this.map.Count;
            }
		}

		/// <summary>
		/// Adds mapping of AD object type to a SPML schema type.
		/// </summary>
		/// <param name="activeDirectoryType">
		/// Active Directory object type.
		/// </param>
		/// <param name="spmlType">
		/// SPML type object maps to.
		/// </param>
		/// <param name="psoIdProperty">
		/// Specific Provider Service Point property name used to store
		/// Active Directory identifier attribute.
		/// </param>
		/// <remarks>
		/// This method corresponds to the <b>AddMapping</b> method
		/// of the SPML Object Type Maps (<A HREF="#AdmSpmlObjectTypeMap">AdmSpmlObjectTypeMap</A>) object.
		/// </remarks>
		public void AddMapping(
            string activeDirectoryType,
            string spmlType,
            string psoIdProperty)
		{
            // The item is built before the lookup so a new mapping for an existing type replaces
            // the old one, though the replacement moves to the end of the index order.
            ObjectTypeMapItem item = new ObjectTypeMapItem(activeDirectoryType, spmlType, psoIdProperty);

            // Without this removal Add would throw ArgumentException for a duplicate key.
            if (this.map.Contains(activeDirectoryType))
            {
                this.map.Remove(activeDirectoryType);
            }

            this.map.Add(item);
		}

		/// <summary>
		/// Removes a type mapping.
		/// </summary>
		/// <param name="activeDirectoryType">
		/// Type to be removed from object type maps.
		/// </param>
		/// <exception cref="COMException">
		/// <para><b>E_ADS_BAD_PARAMETER.</b></para>
		/// <para>Map item has not been found.</para>
		/// </exception>
		/// <remarks>
		/// This method corresponds to the <b>RemoveMapping</b> method
		/// of the SPML Object Type Maps (<A HREF="#AdmSpmlObjectTypeMap">AdmSpmlObjectTypeMap</A>) object.
		/// </remarks>
		public void RemoveMapping(string activeDirectoryType)
		{
            // Remove returns false for an unknown type, which is reported to COM callers as a bad
            // parameter.
            if (!this.map.Remove(activeDirectoryType))
            {
                throw new ComExceptionBuilder(errorCodeBadParameter, null).CreateException();
            }
		}

		/// <summary>
		/// Removes all mapping objects.
		/// </summary>
		/// <remarks>
		/// This method corresponds to the <b>Clear</b> method
		/// of the SPML Object Type Maps (<A HREF="#AdmSpmlObjectTypeMap">AdmSpmlObjectTypeMap</A>) object.
		/// </remarks>
		public void Clear()
		{
            this.map.Clear();
		}

		/// <summary>
		/// Provides mapping information.
		/// </summary>
		/// <param name="index">
		/// Index of the map item.
		/// </param>
		/// <param name="activeDirectoryType">
		/// Type of AD object.
		/// </param>
		/// <param name="spmlType">
		/// Type of SPML object.
		/// </param>
		/// <param name="psoIdProperty">
		/// Specific Provider Service Point property name used to store
		/// Active Directory identifier attribute.
		/// </param>
		/// <exception cref="ArgumentOutOfRangeException">
		/// <para><I>index</I> out of range.</para>
		/// </exception>
		/// <remarks>
		/// This method corresponds to the <b>GetMappingInfo</b> method
		/// of the SPML Object Type Maps (<A HREF="#AdmSpmlObjectTypeMap">AdmSpmlObjectTypeMap</A>) object.
		/// </remarks>
		public void GetMappingInfo(
            int index,
            out string activeDirectoryType,
            out string spmlType,
            out string psoIdProperty)
		{
            // Index is zero-based; out of range throws ArgumentOutOfRangeException, not a COM
            // error.
            ObjectTypeMapItem item = this.map[index];

            activeDirectoryType = item.AdType;
            spmlType = item.SpmlType;
            psoIdProperty = item.PsoIdProperty;
		}

		/// <summary>
		/// Provides information about SPML type object is mapped to.
		/// </summary>
		/// <param name="activeDirectoryType">
		/// AD object type.
		/// </param>
		/// <returns>
		/// SPML type object is mapped to <I>activeDirectoryType</I>.
		/// </returns>
		/// <exception cref="COMException">
		/// <para>
		/// <b>E_ADS_BAD_PARAMETER</b>.
		/// </para>
		/// <para>Type has not been found.</para>
		/// </exception>
		/// <remarks>
		/// This method corresponds to the <b>GetSpmlType</b> method
		/// of the SPML Object Type Maps (<A HREF="#AdmSpmlObjectTypeMap">AdmSpmlObjectTypeMap</A>) object.
		/// </remarks>
		public string GetSpmlType(string activeDirectoryType)
		{
            try
            {
                // KeyedCollection throws KeyNotFoundException for a missing key; it is translated
                // to the ADSI bad parameter error.
                return this.map[activeDirectoryType].SpmlType;
            }
            catch (KeyNotFoundException exc)
            {
                throw new ComExceptionBuilder(errorCodeBadParameter, exc).CreateException();
            }
		}

		/// <summary>
		/// Provides the name of the Provider Service Point property used to
		/// store the Active Directory identifier attribute.
		/// </summary>
		/// <param name="activeDirectoryType">
		/// AD object type.
		/// </param>
		/// <returns>
		/// PSO identifier property name mapped to <I>activeDirectoryType</I>.
		/// </returns>
		/// <exception cref="COMException">
		/// <para>
		/// <b>E_ADS_BAD_PARAMETER</b>.
		/// </para>
		/// <para>Type has not been found.</para>
		/// </exception>
		/// <remarks>
		/// This method corresponds to the <b>GetPsoIdProperty</b> method
		/// of the SPML Object Type Maps (<A HREF="#AdmSpmlObjectTypeMap">AdmSpmlObjectTypeMap</A>) object.
		/// </remarks>
		public string GetPsoIdProperty(string activeDirectoryType)
		{
            try
            {
                return this.map[activeDirectoryType].PsoIdProperty;
            }
            catch (KeyNotFoundException exc)
            {
                throw new ComExceptionBuilder(errorCodeBadParameter, exc).CreateException();
            }
		}

		#endregion

		#region ISerializable members

        /// <summary>
        /// Converts this object to property value.
        /// </summary>
        /// <returns>
        /// Property value that represents this object as a whole.
        /// </returns>
        public object ToPropertyValue()
        {
            // Produces one "ADtype:SPMLtype:PSOidProperty" string per item in insertion order.
            List<string> items = new List<string>(this.map.Count);

            foreach (ObjectTypeMapItem item in this.map)
            {
                string itemPropertyValue = item.ToPropertyValue();
                items.Add(itemPropertyValue);
            }

            // AdsiConvert decides the final shape of the value for the ADSI property.
            return AdsiConvert.ToObject<string>(items.ToArray());
        }

		/// <summary>
		/// Populates a <see cref="SerializationInfo"/> with the data needed
		/// to serialize this object.
		/// </summary>
		/// <param name="info">
		/// 		<see cref="SerializationInfo"/> that contains the data needed 
		/// to serialize or deserialize an object.
		/// 	</param>
		/// <param name="context">
		/// 		<see cref="StreamingContext"/> that contains the source and 
		/// destination of the serialized stream.
		/// 	</param>
		/// <exception cref="ArgumentNullException">
		/// <para><I>info</I> is a null reference.</para>
		/// </exception>
        public void GetObjectData(
            SerializationInfo info,
            StreamingContext context)
        {
            if (info == null)
            {
                throw new ArgumentNullException("info");
            }
            
            // Copies to an array because the keyed collection itself is not what the constructor
            // reads back.
            ObjectTypeMapItem[] items =
                new ObjectTypeMapItem[map.Count];
            
            for (int i = 0; i < map.Count; i++)
            {
                items[i] = this.map[i];
            }
            
            info.AddValue(AdmSpmlObjectTypeMap.mapItemsKey, items);
        }

		#endregion

		#region External initialization

		/// <summary>
		/// Initializes the object map from the object using the mapping
		/// property provided.
		/// </summary>
		/// <param name="obj">The description object.</param>
		/// <param name="propertyName">The property name.</param>
		public void Init(IADs obj, string propertyName)
		{
			if (obj == null)
			{
				throw new ArgumentNullException("obj");
			}

			// Clearing first means a missing property leaves an empty map rather than stale
			// entries.
			this.Clear();

			object[] items;

			try
			{
				// The cast assumes GetEx returns an object array even for a single value.
				items = (object[])obj.GetEx(propertyName);
			}
			catch (COMException exc)
			{
				// A property that has never been set is treated as an empty map; any other COM
				// error propagates.
				if (exc.ErrorCode == errorCodePropertyNotFound)
				{
					//mapping is not initialized yet
					return;
				}
				else
				{
					throw;
				}
			}

			for (int i = 0; i < items.Length; ++i)
			{
				// A non-string value throws InvalidCastException, and a bad string throws
				// FormatException after earlier items were already added.
				string item = (string)items[i];
				ObjectTypeMapItem mapItem = new ObjectTypeMapItem(item);
				// Duplicate AD types in the stored values throw ArgumentException here, leaving
				// the map partly filled.
				this.map.Add(mapItem);
			}
		}

		/// <summary>
		/// Initializes the object from a list of string instances
		/// that contain mapping information in the
		/// OBJECTTYPE:SpmlType:SPMLProviderPropName format.
		/// </summary>
		/// <remarks>
		/// This method is used to populate the object map with the values
		/// set through the code.
		/// </remarks>
		/// <param name="propertyValues">
		/// The property values.
		/// </param>
		/// <exception cref="ArgumentNullException">
		/// <para><i>propertyValues</i> is null.</para>
		/// </exception>
		/// <exception cref="InvalidCastException">
		/// <para><i>propertyValues</i> contains values which are not string
		/// instances.</para>
		/// </exception>
		/// <exception cref="FormatException">
		/// <para>An element of <i>propertyValues</i> contains incorrectly
		/// formatted value.</para>
		/// </exception>
		public void Init(IList propertyValues)
		{
			if (propertyValues == null)
			{
				throw new ArgumentNullException("propertyValues");
			}

			this.Clear();

			// The foreach cast throws InvalidCastException for non-string elements; items added
			// before the failure stay in the map.
			foreach (string item in propertyValues)
			{
				ObjectTypeMapItem mapItem = new ObjectTypeMapItem(item);
				this.map.Add(mapItem);
			}
		}
        #endregion


        #region Addition


        /// <summary>
        /// Returns AD types whose PSO property is null or empty, for example from "user:person:".
        /// </summary>
        public IList<string> GetAdTypesWithoutPsoIdProperty()
        {
            List<string> result = new List<string>();
            foreach (ObjectTypeMapItem item in map)
            {
                if (string.IsNullOrEmpty(item.PsoIdProperty))
                {
                    result.Add(item.AdType);
                }
            }
            return result;
        }

        /// <summary>
        /// Unknown types are skipped silently, unlike the single-type RemoveMapping which throws; a
        /// null list throws NullReferenceException.
        /// </summary>
        public void RemoveMapping(IList<string> adTypes)
        {
            foreach (string adType in adTypes)
            {
                if (map.Contains(adType))
                {
                    map.Remove(adType);
                }
            }
        }
        #endregion

        private ObjectTypeMap map = new ObjectTypeMap();
    }
}
