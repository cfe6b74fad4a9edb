using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Text;

using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Spml;
using Daldalio.Adaxes.Adsi.Utils;

namespace Daldalio.Adaxes.Adsi.Spml
{
	/// <summary>
	/// Provides information about Active Directory property to SPML attribute mapping.
	/// </summary>
    [Serializable]
	internal class AdmSpmlPropertyMap : IAdmSpmlPropertyMap, ISerializable
	{
        #region PropertyMapKey Class

        [Serializable]
        private class PropertyMapKey
        {
            /// <summary>
            /// Empty strings rather than null keep Equals and GetHashCode from receiving null
            /// parts.
            /// </summary>
            public PropertyMapKey()
            {
                this.objectType = string.Empty;
                this.property = string.Empty;
            }
            public PropertyMapKey(string objectType, string property)
            {
                this.objectType = objectType;
                this.property = property;
            }

            public string ObjectType
            {
                get
                {
                    return objectType;
                }
            }

            public string Property
            {
                get
                {
                    return property;
                }
            }

            public override string ToString()
            {
                return ObjectType + ':' + Property;
            }

            /// <summary>
            /// Type and property both compare case-insensitively, so "User:Mail" and "user:mail"
            /// are the same key.
            /// </summary>
            public override bool Equals(object obj)
            {
                if (object.ReferenceEquals(obj, this))
                {
                    return true;
                }

                if (obj == null)
                {
                    return false;
                }

                PropertyMapKey key = obj as PropertyMapKey;

                if (key == null)
                {
                    return false;
                }

                return string.Equals(
                    this.Property,
                    key.Property,
                    StringComparison.OrdinalIgnoreCase)
                    && string.Equals(
                    this.ObjectType,
                    key.ObjectType,
                    StringComparison.OrdinalIgnoreCase);
            }

            /// <summary>
            /// Hash uses the same case-insensitive comparer as Equals, which the keyed collection's
            /// dictionary relies on.
            /// </summary>
            public override int GetHashCode()
            {
                // Null parts from the two-argument constructor make this throw, since the comparer
                // rejects null.
                return StringComparer.OrdinalIgnoreCase.GetHashCode(this.Property)
                    ^ StringComparer.OrdinalIgnoreCase.GetHashCode(this.ObjectType);
            }

            private string objectType;
            private string property;
        }
        #endregion

		#region PropertyMapItem Class

		[Serializable]
		private class PropertyMapItem
		{
			public PropertyMapItem(string propertyValue)
			{
				if (string.IsNullOrEmpty(propertyValue))
				{
					// The value is passed as the parameter name, so ParamName is null or empty.
					throw new ArgumentNullException(propertyValue);
				}

				string[] attributes = propertyValue.Split(separator);

				// At least three parts: type, property, then one or more SPML attributes, for
				// example "user:mail:email:altEmail" gives two attributes.
				if (attributes.Length < 3)
				{
					throw new FormatException();
				}

				string type = attributes[0];
				string property = attributes[1];

				key = new PropertyMapKey(type, property);

				for (int i = 2; i < attributes.Length; i++)
				{
					string item = attributes[i];
					this.SpmlAttributes.Add(item);
				}
			}

			public PropertyMapItem(PropertyMapKey key, string spmlAttribute)
			{
				this.key = key;
				this.SpmlAttributes.Add(spmlAttribute);
			}

			public PropertyMapKey Key
			{
				get
				{
					return key;
				}
			}

			/// <summary>
			/// Created lazily because deserialization may not run the constructors that would
			/// create the list.
			/// </summary>
			public List<string> SpmlAttributes
			{
				get
				{
                    if (spmlAttributes == null)
                    {
                        spmlAttributes = new List<string>();
                    }
                    return spmlAttributes;
				}
			}

			/// <summary>
			/// Inverse of the parsing constructor, appending every SPML attribute after type and
			/// property.
			/// </summary>
			public string ToPropertyValue()
			{
				StringBuilder builder = new StringBuilder();
				
				builder.Append(Key.ObjectType);
				builder.Append(PropertyMapItem.separator);
				builder.Append(Key.Property);

				foreach (string item in SpmlAttributes)
				{
					builder.Append(PropertyMapItem.separator);
					builder.Append(item);
				}

				return builder.ToString();
			}

			const char separator = ':';
			
			private PropertyMapKey key;
            private List<string> spmlAttributes;

		}
		#endregion

		#region PropertyMap Class

		[Serializable]
        private class PropertyMap : KeyedCollection<PropertyMapKey, PropertyMapItem>
		{
            protected override PropertyMapKey GetKeyForItem(PropertyMapItem item)
			{
				if (item == null)
				{
					throw new ArgumentNullException("item");
				}
				return item.Key;
			}
		}
		#endregion

        #region IAdmSpmlPropertyMap Members


        private const string mapItemsKey = "MapItems";

        private const int errorCodeBadParameter = unchecked((int)0x80005008);
        private const int errorCodePropertyNotFound = unchecked((int)0x8000500D);

		/// <summary>
		/// Initializes a new instance of the
		/// <see cref="AdmSpmlPropertyMap"/> class.
		/// </summary>
		public AdmSpmlPropertyMap()
		{
		}

		/// <summary>
		/// Initializes a new instance of the
		/// <see cref="AdmSpmlPropertyMap"/> class.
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
        protected AdmSpmlPropertyMap(SerializationInfo info,
                                        StreamingContext context)
		{
			if (info == null)
			{
				throw new ArgumentNullException("info");
			}

			PropertyMapItem[] items =
				(PropertyMapItem[])info.GetValue(mapItemsKey,
					typeof(PropertyMapItem[]));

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
		/// of the SPML Property Maps (<A HREF="#AdmSpmlPropertyMap">AdmSpmlPropertyMap</A>) object.
		/// </remarks>
		public int Count
		{
			get
			{
                return this.map.Count;
			}
		}

        /// <summary>
        /// Adds mapping of AD property to a SPML attribute.
        /// </summary>
        /// <param name="activeDirectoryType">
        /// Active Directory object type.
        /// </param>
        /// <param name="activeDirectoryProperty">
        /// Active Directory property.
        /// </param>
        /// <param name="spmlProperty">
        /// SPML attribute property maps to.
        /// </param>
        /// <remarks>
        /// This method corresponds to the <b>AddMapping</b> method
        /// of the SPML Property Maps (<A HREF="#AdmSpmlPropertyMap">AdmSpmlPropertyMap</A>) object.
        /// </remarks>
        public void AddMapping(string activeDirectoryType,
                                string activeDirectoryProperty,
                                string spmlProperty)
        {
            // A repeated type and property adds another SPML attribute to the existing item
            // instead of replacing it; the same attribute can appear twice.
            PropertyMapKey key = new PropertyMapKey(activeDirectoryType, activeDirectoryProperty);

            if (map.Contains(key))
            {
                map[key].SpmlAttributes.Add(spmlProperty);
            }
            else
            {
                map.Add(new PropertyMapItem(key, spmlProperty));
            }
        }

		/// <summary>
		/// Removes a type/property combination.
		/// </summary>
		/// <param name="activeDirectoryType">
		/// Object type name.
		/// </param>  
		/// <param name="activeDirectoryProperty">
		/// Object property name.
		/// </param>
		/// <exception cref="COMException">
		/// <para><b>E_ADS_BAD_PARAMETER.</b></para>
		/// <para>Map item has not been found.</para>
		/// </exception>
		/// <remarks>
		/// This method corresponds to the <b>RemoveMapping</b> method
		/// of the SPML Property Maps (<A HREF="#AdmSpmlPropertyMap">AdmSpmlPropertyMap</A>) object.
		/// </remarks>
		public void RemoveMapping(string activeDirectoryType, string activeDirectoryProperty)
		{
            PropertyMapKey key = new PropertyMapKey(activeDirectoryType, activeDirectoryProperty);

            // Removes the whole item with all its SPML attributes; an unknown key becomes a COM
            // bad parameter error.
            if (!map.Remove(key))
            {
                throw new ComExceptionBuilder(errorCodeBadParameter, null).CreateException();
            }
		}

		/// <summary>
		/// Removes all mapping objects.
		/// </summary>
		/// <remarks>
		/// This method corresponds to the <b>Clear</b> method
		/// of the SPML Property Maps (<A HREF="#AdmSpmlPropertyMap">AdmSpmlPropertyMap</A>) object.
		/// </remarks>
		public void Clear()
		{
            map.Clear();
		}

		/// <summary>
		/// Provides mapping information.
		/// </summary>
		/// <param name="index">
		/// Index of the map item.
		/// </param>
		/// <param name="activeDirectoryType">
		/// Type of an AD object.
		/// </param>
		/// <param name="activeDirectoryProperty">
		/// Name of an AD object property.
		/// </param>
		/// <param name="spmlProperties">
		/// Variant array of BSTR property holder contains names of associated
		/// SPML object properties. If there is only one associated property, a
		/// BSTR is returned instead of an array.
		/// </param>
		/// <exception cref="ArgumentOutOfRangeException">
		/// <para><I>index</I> out of range.</para>
		/// </exception>
		/// <remarks>
		/// This method corresponds to the <b>GetMappingInfo</b> method
		/// of the SPML Property Maps (<A HREF="#AdmSpmlPropertyMap">AdmSpmlPropertyMap</A>) object.
		/// </remarks>
		public void GetMappingInfo
            (int index, out string activeDirectoryType,
            out string activeDirectoryProperty,
            out object spmlProperties)
		{
			PropertyMapItem item = map[index];

			activeDirectoryType = item.Key.ObjectType;
			activeDirectoryProperty = item.Key.Property;

			// With one attribute this returns a single string, with several an array, as the doc
			// comment states.
			spmlProperties = AdsiConvert.ToObject<string>(item.SpmlAttributes.ToArray());
        }

		/// <summary>
		/// Provides information about SPML properties associated with AD object
		/// property.
		/// </summary>
		/// <param name="activeDirectoryType">
		/// AD object type.
		/// </param>
		/// <param name="activeDirectoryProperty">
		/// AD object property.
		/// </param>
		/// <returns>
		/// Variant array of BSTR property holder contains names of associated
		/// SPML object properties. If there is only one associated property, a
		/// BSTR is returned instead of an array.
		/// </returns>
		/// <exception cref="COMException">
		/// <para>
		/// <b>E_ADS_BAD_PARAMETER</b>.
		/// </para>
		/// <para>Map item has not been found.</para>
		/// </exception>
		/// <remarks>
		/// This method corresponds to the <b>GetSpmlProperties</b> method
		/// of the SPML Property Maps (<A HREF="#AdmSpmlPropertyMap">AdmSpmlPropertyMap</A>) object.
		/// </remarks>
		public object GetSpmlProperties(string activeDirectoryType, string activeDirectoryProperty)
		{
            PropertyMapKey key = new PropertyMapKey(activeDirectoryType, activeDirectoryProperty);

            try
            {
                // Lookup uses the case-insensitive key, so casing of type and property does not
                // matter.
                return AdsiConvert.ToObject<string>(
                    map[key].SpmlAttributes.ToArray());
            }
            catch (KeyNotFoundException exc)
            {
                throw new ComExceptionBuilder(errorCodeBadParameter, exc).CreateException();
            }
        }

        #endregion

        #region ISerializable Members

        /// <summary>
		/// Converts this object to property value.
		/// </summary>
		/// <returns>
		/// Property value that represents this object as a whole.
		/// </returns>
		public object ToPropertyValue()
		{
            List<string> items = new List<string>(this.map.Count);
			
			foreach (PropertyMapItem item in this.map)
			{
				string itemPropertyValue = item.ToPropertyValue();
                items.Add(itemPropertyValue);
			}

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

            PropertyMapItem[] items = new PropertyMapItem[this.map.Count];

            for (int i = 0; i < this.map.Count; i++)
            {
                items[i] = this.map[i];
            }

            info.AddValue(mapItemsKey, items);
        }

		/// <summary>
		/// Initializes the object map from the object using the mapping
		/// property provided.
		/// </summary>
		/// <param name="obj">The description object.</param>
		/// <param name="propertyName">The property name.</param>
		/// <exception cref="ArgumentNullException">
		/// <para><I>obj</I> is a null reference.</para>
		/// </exception>
		public void Init(IADs obj, string propertyName)
		{
			if (obj == null)
			{
				throw new ArgumentNullException("obj");
			}

			// Cleared first so a missing stored property yields an empty map.
			this.Clear();

			object[] items;
			
			try
			{
				items = (object[])obj.GetEx(propertyName);
			}
			catch (COMException exc)
			{
				// Only a property-not-set error is treated as empty; other COM errors are
				// rethrown.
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
				string item = (string)items[i];
				PropertyMapItem mapItem = new PropertyMapItem(item);
				// A duplicate type and property pair across stored values throws ArgumentException
				// rather than merging attributes.
				this.map.Add(mapItem);
			}
		}

		/// <summary>
		/// Initializes the object map from a list containing the
		/// mapping information in the format:
		/// AD Type:AD Prop:SPML Prop:SPML Prop2...  
		/// </summary>
		/// <remarks>This method is used to populate the object map with the values
		/// set through the code.</remarks>
		/// <param name="propertyValues">The property values.</param>
		/// <exception cref="ArgumentNullException">
		/// propertyValues is a null reference</exception>
		/// <exception cref="InvalidCastException">propertyValues contains values
		/// which are not string instances</exception>
		/// <exception cref="FormatException">An element of propertyValues
		/// contains incorrectly formatted value</exception>
		public void Init(IList propertyValues)
		{
			if (propertyValues == null)
			{
				throw new ArgumentNullException("propertyValues");
			}

			this.Clear();

			// Non-string elements throw InvalidCastException; items already added remain.
			foreach (string item in propertyValues)
			{
				PropertyMapItem mapItem = new PropertyMapItem(item);
				this.map.Add(mapItem);
			}
		}
        #endregion

        private PropertyMap map = new PropertyMap();
	}
}
