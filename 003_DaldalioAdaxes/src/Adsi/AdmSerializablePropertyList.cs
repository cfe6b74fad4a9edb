using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Security;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using A = Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Adsi.Resources;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Adsi
{
	[
	ComVisible(true),
	Guid("7784FACF-0475-4257-A97F-1990525A8BFA"),
	Serializable,
	XmlSchemaProvider("GetSchema")
	]
	/// <include file='..\Doc\adsi.xdoc' path='/adsi/Items[@name="AdmSerializablePropertyList"]/*'/>
	public class AdmSerializablePropertyList : A.IAdmPropertyList, ISerializable, IXmlSerializable
	{
        private class PropertyEntryCollection : KeyedCollection<string, AdsPropertyEntry>
        {
            public PropertyEntryCollection() : base(StringComparer.OrdinalIgnoreCase)
            {
            }

            /// <summary>
            /// This replaces an existing item in its current position, or appends a new one, so the
            /// list order holds steady across updates. Names match case-insensitively, so "cn"
            /// replaces "CN".
            /// </summary>
            public void SetItem(AdsPropertyEntry item)
            {
                string key = GetKeyForItem(item);
                if (Contains(key))
                {
                    int index = IndexOf(this[key]);
                    SetItem(index, item);
                }
                else
                {
                    Add(item);
                }
            }

            protected override string GetKeyForItem(AdsPropertyEntry item)
            {
                if (item == null)
                {
                    throw new ArgumentNullException("item");
                }
                return item.Name;
            }
        }

		#region Construction
		/// <summary>
		/// Creates a new instance of the <see cref="AdmSerializablePropertyList"/> class. 
		/// </summary>
		public AdmSerializablePropertyList()
		{
		}

		protected AdmSerializablePropertyList(SerializationInfo info, StreamingContext context)
		{
			if(info == null)
				throw new ArgumentNullException("info");
			
			// The position is restored as it was saved, so enumeration with Next carries on where
			// it stopped.
			currentPosition = info.GetInt32(sNamePosition);
			AdsPropertyEntry[] entriesFromStorage =
				(AdsPropertyEntry[])info.GetValue(sNameItems, typeof(AdsPropertyEntry[]));
			for (int i = 0; i < entriesFromStorage.Length; i++)
				entries.Add(entriesFromStorage[i]);

			// The mask arrays are optional in the stream. A missing name throws
			// SerializationException, which is swallowed so the list loads with no masks. If the
			// key and value arrays differ in length, all masks are dropped rather than paired up
			// wrongly.
			try 
			{
				string[] maskKeys = (string[])info.GetValue(sNameMaskKeys, typeof(string[]));
				int[] maskValues = (int[])info.GetValue(sNameMaskValues, typeof(int[]));
				if (maskKeys.Length == maskValues.Length)
				{
					for (int i = 0; i < maskKeys.Length; i++)
						masks[maskKeys[i]] = maskValues[i];
				}
			}
			catch(SerializationException) 
			{}
		}
		#endregion

		#region IAdmPropertyList Members
		/// <summary>
		/// Returns the number of properties contained in this property list. 
		/// </summary>
		/// <value>The <b>PropertyCount</b> property is read-only.</value>
		public int PropertyCount
		{ 
			get 
			{
				return entries.Count;
			}
		}

		/// <summary>
		/// Returns a <see cref="IADsPropertyEntry"/> object representing the
		/// current property. Increments the pointer to the property list to point
		/// to the next property.
		/// </summary>
		/// <returns></returns>
		/// <remarks><b>Next</b> retrieves the next entry from a snapshot PropertyList
		/// object.The Next method returns the property pointed to by the current 
		/// enumeration position, and increments the pointer by 1. The PropertyCount 
		/// parameter can be used to find out how many properties to enumerate.</remarks>
		public object Next()
		{
			// Skip can move the position past the end or below zero. Only the upper bound is
			// checked here, so a negative position reaches the indexer, which throws.
			if(currentPosition >= entries.Count)
				throw new DirectoryComException(AdsiStrings.ErrorEndOfListIsReached, ADsiErrorConstants.E_FAIL);
			AdsPropertyEntry entry = entries[currentPosition++];
			// A copy is returned so that callers cannot change the stored entry.
			return new AdsPropertyEntry(entry.Name, entry.ADsType, entry.ControlCode, entry.ExtractRawValues<object>(true));
		}
		
		/// <summary>
		/// Moves the enumeration pointer forward by the specified offset.
		/// </summary>
		/// <param name="count">A Long value that specifies the number of properties 
		/// to skip.</param>
		/// <remarks><b>Skip</b> allows the caller to advance the current enumeration 
		/// position by the specified number of properties. The Next call can then be used
		/// to get the next property entry. A call to the Reset method resets
		/// the pointer back to the beginning of the list.</remarks>
		public void Skip(int count)
		{
			currentPosition += count;
		}

		///<summary>
		///Resets the current enumeration position to the beginning of the property list.
		///</summary>
		///<remarks>
		///<para>
		///<b>Reset</b> allows the caller to reset the enumeration pointer to the beginning 
		///of the list, by setting it to 0. The Next call can then be used to 
		///get the next property entry.
		///</para>
		///</remarks>
		public void Reset()
		{
			currentPosition = 0;
		}

		///<summary>
		///Gets a single property item from the Property Cache.
		///</summary>
		///<param name="indx">
		///Index of the property item. It can be an integer number or a name of the property.
		///</param>
		///<returns>An entry associated with the property.</returns>
		public object Item(object indx)
		{
			if(indx == null)
				throw new ArgumentNullException("indx");

			string propName = indx as string;
			try
			{
				AdsPropertyEntry entry;
				// Only an exact int is taken as an index. Other numeric types, such as long or
				// short, fall through to the bad-parameter error.
				if(indx.GetType() == typeof(int))
					entry = entries[(int)indx];
				else if(propName != null)
					entry = entries[propName];
				else
					throw new DirectoryComException(ExceptionHelper.FormatMessage(
                        AdsiStrings.ErrorParameterMustBeTwoTypesTemplate, typeof(int).FullName, typeof(string).FullName), E_ADS_BAD_PARAMETER);

				return new AdsPropertyEntry(entry.Name, entry.ADsType, entry.ControlCode,
					entry.ExtractRawValues<object>(true));
			}
			catch(COMException)
			{
				// This exception is really for remoting. COMException is remotable
				throw;
			}
			catch(Exception)
			{
				throw new PropertyNotInCacheExceptionBuilder(propName).CreateException();
			}
		}

		///<summary>
		///Gets a single property item from the Property Cache.
		///</summary>
		///<param name="propItemName">The name of the property.</param>
		///<param name="typeArg">Defines the <see cref="ADSTYPEENUM"/> value that indicates the 
		///required data type of the value for the given attribute.</param>
		///<returns>An entry associated with the property item if the item has been found in the cache.
		///Returns <see langword="null"/> otherwise.</returns>
		/// <seealso cref="Item(object)"/>
		public object GetPropertyItem(string propItemName, A.ADSTYPEENUM typeArg)
		{
			if(propItemName == null)
				throw new ArgumentNullException("propItemName");

			try
			{
				AdsPropertyEntry entry = entries[propItemName];
				object[] values = entry.ExtractRawValues<object>(true);
				// Each value is converted from the stored type to the requested type, and the
				// returned entry reports the requested type. The stored entry itself keeps its
				// original type.
				if(values.Length != 0)
				{
					AdsType ourType = AdsType.GetAdsType(entry.ADsType);
					for(int j=0; j<values.Length; j++)
						values[j] = ourType.Convert(values[j], typeArg);
				}
				return new AdsPropertyEntry(entry.Name, typeArg, entry.ControlCode, values);
			}
			catch(KeyNotFoundException)
			{
				throw new PropertyNotInCacheExceptionBuilder(propItemName).CreateException();
			}
		}

		/// <summary>
		/// Saves a single property item to the property cache.
		/// </summary>
		/// <param name="varItem">The entry assosiated with the property item.</param>
		public void PutPropertyItem(object varItem)
		{
			if(varItem == null)
				throw new ArgumentNullException("varItem");
			A.IADsPropertyEntry entry = varItem as A.IADsPropertyEntry;
			if(entry == null)
				throw new InvalidCastException(
                    string.Format(CultureInfo.CurrentCulture, Strings.ErrorObjectNotImplementInterfaceTemplate,
					typeof(A.IADsPropertyEntry)));

			A.ADSTYPEENUM adsiType = entry.ADsType;
			A.ADS_PROPERTY_OPERATION_ENUM controlCode = entry.ControlCode;

			object[] values = entry.Values as object[];
			object[] rawValues = null;

            // When an entry has no values (null or an empty array), any operation other than CLEAR
            // or INIT is turned into CLEAR. For example, an UPDATE with zero values is stored as a
            // CLEAR.
            if (values == null || values.Length == 0)
            {
                // The ADSI provider expects this
                if (controlCode != A.ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_CLEAR && 
                    controlCode != A.ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_INIT)
                {
                    controlCode = A.ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_CLEAR;
                }
            }
            
            if ( values != null)
			{
				rawValues = new object[values.Length];

				AdsType curType = null;
				for(int i=0; i<values.Length; i++)
				{
					// Each element must implement IADsPropertyValue, because the cast result is
					// used without a null check. A value that fails the type check throws before
					// anything is stored, so the list is left unchanged.
					curType = AdsType.GetAdsType((values[i] as A.IADsPropertyValue).ADsType);
					rawValues[i] = AdsPropertyValue.ExtractValue(values[i], true);
					if(!curType.IsTypeSuitable(rawValues[i]))
						throw new ComExceptionBuilder(E_ADS_CANT_CONVERT_DATATYPE).CreateException();

					rawValues[i] = curType.Clone(rawValues[i]);
					curType.NormalizeObject(rawValues[i]);
				} 
				if(curType != null)
					adsiType = curType.Type;
			}

			// The entry is built here, so it goes in without another copy. This also drops any
			// mask stored under the same name.
			SetEntryWithoutCloning(new AdsPropertyEntry(entry.Name, adsiType, controlCode, rawValues));
		}

		/// <summary>
		/// Removes a single property item from the property cache.
		/// </summary>
		/// <param name="varData">An index or the name of the property to remove. </param>
		public void ResetPropertyItem(object varData)
		{
			if(varData == null)
				throw new ArgumentNullException("varData");

			AdsPropertyEntry entry;
			string propName = varData as string;
			try
			{
				if(varData.GetType() == typeof(int))
					entry = entries[(int)varData];
				else if(propName != null)
					entry = entries[propName];
				else
					throw new DirectoryComException(
						ExceptionHelper.FormatMessage(
                            AdsiStrings.ErrorParameterMustBeTwoTypesTemplate, 
							typeof(int).FullName, typeof(string).FullName),
						E_ADS_BAD_PARAMETER);
			}
			catch(KeyNotFoundException)
			{
				throw new PropertyNotInCacheExceptionBuilder(propName).CreateException();
			}
			catch(ArgumentOutOfRangeException)
			{
				throw new PropertyNotInCacheExceptionBuilder(null).CreateException();
			}

			// The mask is removed together with its entry, so no mask is left pointing at a
			// missing property.
			masks.Remove(entry.Name);
			entries.Remove(entry);
		}

		/// <summary>
		/// Clears the contents of the property list cache on the client side (warning: this
		/// functionality is not available with all Directory Services providers). 
		/// </summary>
		public virtual void PurgePropertyList()
		{
			masks.Clear();
			entries.Clear();
		}

		public virtual void CopyTo(A.IAdmPropertyList targetArg)
		{
			if(targetArg == null)
				throw new ArgumentNullException("targetArg");

			// Entries are copied before masks, because a target built like this one refuses a mask
			// for a property it does not yet hold.
			foreach (AdsPropertyEntry entry in entries)
				targetArg.PutPropertyItem(entry);

			foreach (System.Collections.Generic.KeyValuePair<string, int> parameter in masks)
				targetArg.PutPropertyItemMask(parameter.Key, parameter.Value);
		}

		/// <summary>
		/// Returns the Property Mask of the given Property item. Property mask only makes
		/// sense for integer properties and determines what change operation is to be performed.
		/// </summary>
		/// <param name="propName">The name of the property.</param>
		/// <returns>The Property Mask of the given Property item.</returns>
		public int GetPropertyItemMask(string propName)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(propName, "propName");
			if(!masks.ContainsKey(propName))
				throw new ComExceptionBuilder(ADsiErrorConstants.E_ADS_PROPERTY_NOT_SET).CreateException();

			return masks[propName];
		}

		/// <summary>
		/// Saves the Property Mask for the given Property item. Useful for performing individual
		/// bitwise operations in a single set call. For example, the code below would cause
		/// all the relevant activedirectory set methods to be superseded.
		/// </summary>
		/// <param name="propName">The name of the property.</param>
		/// <param name="propMask">The property mask of the property.
		/// <para>For example the code below would cause
		/// all the relevant activedirectory set methods to be superseded:</para>
		/// <para><example>
		/// <code>
		/// propList.PutPropertyItemMask("carLicense", (int)A.ADS_RIGHTS_ENUM.ADS_RIGHT_DS_WRITE_PROP |
		///				(int)A.ADS_RIGHTS_ENUM.ADS_RIGHT_DS_READ_PROP);
		/// </code>
		/// </example></para>
		/// </param>
		public void PutPropertyItemMask(string propName, int propMask)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(propName, "propName");
			// A mask of zero is rejected. A mask is accepted only for an UPDATE entry of type
			// INTEGER that holds exactly one value.
			if(propMask == 0)
				throw new ComExceptionBuilder(E_ADS_BAD_PARAMETER).CreateException();
			
			if(entries.Contains(propName) == false)
				throw new PropertyNotInCacheExceptionBuilder(propName).CreateException();

			AdsPropertyEntry entry = GetEntryWithoutCloning(propName);
			if(entry.ControlCode != A.ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE)
				throw new DirectoryComException(
					ExceptionHelper.FormatMessage(
                        AdsiStrings.ErrorIncorrectControlCodeTemplate, A.ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE),
					ADsiErrorConstants.E_FAIL);
			if(entry.ADsType != A.ADSTYPEENUM.ADSTYPE_INTEGER)
				throw new DirectoryComException(
					ExceptionHelper.FormatMessage(
                        AdsiStrings.ErrorIncorrectAdsiTypeTemplate, A.ADSTYPEENUM.ADSTYPE_INTEGER),
					ADsiErrorConstants.E_FAIL);
			if(((object[])entry.Values).Length != 1)
				throw new DirectoryComException(AdsiStrings.ErrorEntryMustHaveOneValue, ADsiErrorConstants.E_FAIL);

			masks[propName] = propMask;
		}
		#endregion

		#region ISerializable Members
		/// <include file='..\Doc\adsi.xdoc' path='//Members[@name="GetObjectData"]/*'/>
		[SecurityCritical]
		public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			if(info == null)
				throw new ArgumentNullException("info");

			info.AddValue(sNamePosition, currentPosition);
			// The mask dictionary is flattened into two parallel arrays of the same length, in the
			// order the dictionary enumerates them. The constructor depends on these arrays being
			// the same length.
			AdsPropertyEntry[] entriesAry = new AdsPropertyEntry[entries.Count];
			entries.CopyTo(entriesAry, 0);
			info.AddValue(sNameItems, entriesAry);
			string[] maskKeys = new string[masks.Count];
			int[] maskValues = new int[masks.Count];
			int n = 0;
            foreach(System.Collections.Generic.KeyValuePair<string, int> k in masks)
			{
				maskKeys[n] = k.Key;
				maskValues[n] = k.Value;
				n++;
			}
			info.AddValue(sNameMaskKeys, maskKeys);
			info.AddValue(sNameMaskValues, maskValues);
		}
		#endregion

		#region IXmlSerializable Members
		/// <include file='..\Doc\adsi.xdoc' path='//Members[@name="GetSchema"]/*'/>
		public XmlSchema GetSchema()
		{
			// the schema is provided via GetSchema(XmlSchemaSet) method
			return null;
		}

		/// <include file='..\Doc\adsi.xdoc' path='//Members[@name="ReadXml"]/*'/>
		public void ReadXml(XmlReader reader)
		{
			if(reader == null)
				throw new ArgumentNullException("reader");
			if(reader.NodeType != XmlNodeType.Element)
				throw new ArgumentException(Strings.ErrorCurrentNodeMustBeElement, "reader");
			
			ReadXmlAttributes(reader);

			// A self-closed element carries only the position attribute, so there are no children
			// to read.
			if(reader.IsEmptyElement)
				return;

			string elementName = reader.Name;
			bool breakReading = false;
			while (reader.Read())
			{
				switch(reader.NodeType)
				{
					case XmlNodeType.Element:
						ReadChildXmlElement(reader);
						break;
					case XmlNodeType.EndElement:
						// Reading stops at the end tag whose name matches the opening element.
						// This keeps the reader from running into the parent element's content.
						// Nested elements with the same name would end the loop early.
						if(reader.Name == elementName)
							breakReading = true;
						break;
				}

				if(breakReading)
					break;
			}
		}

		/// <include file='..\Doc\adsi.xdoc' path='//Members[@name="WriteXml"]/*'/>
		public virtual void WriteXml(XmlWriter writer)
		{
			if(writer == null)
				throw new ArgumentNullException("writer");

			// *** XSI wrapper (root element)
			XmlSerializationHelper.WriteXsiTypeAttribute(writer, new XmlQualifiedName(XsdType, XmlSerializationHelper.AdaxesCoreNs));

			// *** Load version...
			XmlSerializationHelper.WriteVersionAttribute(writer, currentVersion);

			// *** currentPosition
			XmlSerializationHelper.WriteIntAttribute(writer, attrPosition, null, currentPosition);

			// *** entries
			foreach (AdsPropertyEntry entry in entries)
			{
				// <entry>
				writer.WriteStartElement(elementEntry, XmlSerializationHelper.AdaxesCoreNs);

				WritePropertyEntry(writer, entry);
 
				// </entry>
				writer.WriteEndElement();
			}

			// *** masks
            foreach (System.Collections.Generic.KeyValuePair<string, int> mask in masks)
			{
				// <mask>
				writer.WriteStartElement(elementMask, XmlSerializationHelper.AdaxesCoreNs);

				writer.WriteAttributeString(attrAttributeName, mask.Key);
				writer.WriteString(mask.Value.ToString(CultureInfo.InvariantCulture));
 
				// </mask>
				writer.WriteEndElement();
			}
		}

		/// <include file='..\Doc\adsi.xdoc' path='//Members[@name="GetSchema2"]/*'/>
		public static XmlQualifiedName GetSchema(XmlSchemaSet schemas)
		{
			if(schemas == null)
				throw new ArgumentNullException("schemas");

			schemas.Add(XmlSerializationHelper.AdaxesCoreSchema);
			return new XmlQualifiedName(xsdTypePropertyList, XmlSerializationHelper.AdaxesCoreNs);
		}
		#endregion

		#region Members for XmlSerializable
		protected virtual string XsdType
		{ get { return xsdTypePropertyList; } }

		protected virtual void ReadXmlAttributes(XmlReader reader)
		{
			if(reader == null)
				throw new ArgumentNullException("reader");

			// *** position
			currentPosition = XmlSerializationHelper.ReadIntAttribute(reader, attrPosition, null, true);
		}

		protected virtual void ReadChildXmlElement(XmlReader reader)
		{
			if(reader == null)
				throw new ArgumentNullException("reader");

			if(reader.LocalName == elementEntry && reader.NamespaceURI == XmlSerializationHelper.AdaxesCoreNs)
			{
                AdsPropertyEntry entry = ReadPropertyEntry(reader);
				// SetItem is used so that a repeated entry name in the XML replaces the earlier
				// entry instead of making KeyedCollection throw on a duplicate key.
				entries.SetItem(entry);
                return;
            }
 			if(reader.LocalName == elementMask && reader.NamespaceURI == XmlSerializationHelper.AdaxesCoreNs)
            {
                System.Collections.Generic.KeyValuePair<string, int> mask = ReadMask(reader);
				// A repeated mask name keeps the last value read. Unlike PutPropertyItemMask, this
				// path does not check that the property exists or that it is an integer.
				masks[mask.Key] = mask.Value;
            }
        }
		#endregion

		#region Members for other classes in the assembly
		/// <summary>
		/// This internal method is used by other assembly's classes to copy the list but
		/// remove references.
		/// </summary>
		/// <param name="source">The source property list</param>
		/// <param name="target">The target property list</param>
		internal static void CopyPropertyList(A.IADsPropertyList source, A.IADsPropertyList target)
		{
			for (int i=0; i<source.PropertyCount; i++)
				target.PutPropertyItem(source.Item(i));
		}

		internal AdsPropertyEntry GetEntryWithoutCloning(string propertyName)
		{
			if(propertyName == null)
				throw new ArgumentNullException("propertyName");

			if(entries.Contains(propertyName))
				return entries[propertyName];
			else
				throw new PropertyNotInCacheExceptionBuilder(propertyName).CreateException();
		}

		internal AdsPropertyEntry GetEntryWithoutCloning(int propertyIndex)
		{
			if(propertyIndex < 0 || propertyIndex >= entries.Count)
				throw new PropertyNotInCacheExceptionBuilder(null).CreateException();
			return entries[propertyIndex];
		}

		internal bool ContainsEntry(string propertyName)
		{
			if(propertyName == null)
				throw new ArgumentNullException("propertyName");

			return entries.Contains(propertyName);
		}

		internal bool ContainsMask(string propertyName)
		{
			if(propertyName == null)
				throw new ArgumentNullException("propertyName");

			return masks.ContainsKey(propertyName);
		}

		internal void RemoveNotModifiedEntries()
		{
			// The names are gathered first and removed afterwards, because removing items while
			// looping over indexes would skip entries.
			List<string> coll = new List<string>();
			for(int i=0; i<PropertyCount; i++)
			{
				AdsPropertyEntry entry = GetEntryWithoutCloning(i);
                if (entry.ControlCode == A.ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_INIT)
                {
                    coll.Add(entry.Name);
                }
			}

			foreach(string name in coll)
				ResetPropertyItem(name);
		}

		/// <summary>
		/// Only the exact AdsPropertyEntry type is stored by reference. Any other implementation,
		/// including a subclass, goes through PutPropertyItem, which validates and clones its
		/// values. Storing an entry always drops that name's mask, because a mask applies only to
		/// the entry it was set against.
		/// </summary>
		internal void SetEntryWithoutCloning(A.IADsPropertyEntry entry)
		{
			if(entry.GetType() == typeof(AdsPropertyEntry))
			{
				masks.Remove(entry.Name);
				entries.SetItem(entry as AdsPropertyEntry);
			}
			else
				PutPropertyItem(entry);
		}
		#endregion

		#region Private & Protected
		private const string elementEntry = "entry";
		private const string elementValue = "value";
		private const string elementMask = "mask";

		private const string attrPosition = "position";
		private const string attrType = "type";
		private const string attrName = "name";
		private const string attrCode = "code";
		private const string attrAttributeName = "attributeName";

		private const string xsdTypePropertyList = "AdsPropertyEntryCollection";
		
		private const string currentVersion = "1.0";

		private const string sNamePosition = "currentPosition";
		private const string sNameItems = "items";
		private const string sNameMaskKeys = "maskKeys";
		private const string sNameMaskValues = "maskValues";

		private const int E_ADS_BAD_PARAMETER = unchecked((int)0x80005008);
		private const int E_ADS_CANT_CONVERT_DATATYPE = unchecked((int)0x8000500C);

		private int currentPosition;
		private PropertyEntryCollection entries = new PropertyEntryCollection();
		private Dictionary<string, int> masks = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);

		private static KeyValuePair<string, int>ReadMask(XmlReader reader)
		{
			// *** attributeName
			// *** value
			string name = reader[attrAttributeName];
			// The mask text is parsed with the invariant culture to match how WriteXml writes it.
			// Text that is not an integer throws FormatException.
			int value = int.Parse(reader.ReadString(), CultureInfo.InvariantCulture);
			return new KeyValuePair<string, int>(name, value);
		}

		private static void WritePropertyEntry(XmlWriter writer, AdsPropertyEntry entry)
		{
			// *** name
			if (entry.Name != null) writer.WriteAttributeString(attrName, null, entry.Name);

			// *** type
			XmlSerializationHelper.WriteIntAttribute(writer, attrType, null, (int)entry.ADsType);

			// *** code
			XmlSerializationHelper.WriteIntAttribute(writer, attrCode, null, (int)entry.ControlCode);

			// *** values
			object[] vals = entry.Values as object[];
			// An entry whose values are null writes no value elements. On reading, that entry
			// comes back with an empty array, not null.
			if(vals == null)
				return;
			for (int j=0; j<vals.Length; j++)
			{
				// <value>
				writer.WriteStartElement(elementValue, XmlSerializationHelper.AdaxesCoreNs);

				// Every stored value must implement IADsPropertyValue, or this cast throws.
				WritePropertyValue(writer, (A.IADsPropertyValue)vals[j]);

				// </value>
				writer.WriteEndElement();
			}
		}

		private static AdsPropertyEntry ReadPropertyEntry(XmlReader reader)
		{
			// *** type
			int nvalue = XmlSerializationHelper.ReadIntAttribute(reader, attrType, null, true);
			ExceptionHelper.ThrowIfValueNotInEnum(typeof(A.ADSTYPEENUM), nvalue);
			AdsPropertyEntry entry = new AdsPropertyEntry();
			entry.ADsType = (A.ADSTYPEENUM)nvalue;
			// *** code
			nvalue = XmlSerializationHelper.ReadIntAttribute(reader, attrCode, null, true);
			ExceptionHelper.ThrowIfValueNotInEnum(typeof(A.ADS_PROPERTY_OPERATION_ENUM), nvalue);
			entry.ControlCode = (A.ADS_PROPERTY_OPERATION_ENUM)nvalue;
			// *** name
			entry.Name = XmlSerializationHelper.ReadStringAttribute(reader, attrName, null, false);

			// The values are read only after all attributes, because ReadString and Read move the
			// reader away from the element's attributes.
			if (reader.IsEmptyElement)
				return entry;

			string elementName = reader.Name;
			List<AdsPropertyValue> values = new List<AdsPropertyValue>();
			bool breakReading = false;
			while (reader.Read())
			{
				switch(reader.NodeType)
				{
					case XmlNodeType.Element:
						if(reader.LocalName == elementValue && reader.NamespaceURI == XmlSerializationHelper.AdaxesCoreNs)
							values.Add(ReadPropertyValue(reader));
						break;
					case XmlNodeType.EndElement:
						if(reader.Name == elementName)
							breakReading = true;
						break;
				}

				if(breakReading)
					break;
			}
		    entry.Values = values.ToArray();
			return entry;
		}

		private static void WritePropertyValue(XmlWriter writer, A.IADsPropertyValue value)
		{
			// *** type
			XmlSerializationHelper.WriteIntAttribute(writer, attrType, null, (int)value.ADsType);
			// *** value
			AdsType type = AdsType.GetAdsType(value.ADsType);
			object obj = AdsPropertyValue.ExtractValue(value, false);
			string str = type.Serialize(obj);
			writer.WriteString(str);
		}

		private static AdsPropertyValue ReadPropertyValue(XmlReader reader)
		{
			// *** type
			int nvalue = XmlSerializationHelper.ReadIntAttribute(reader, attrType, null, true);
			ExceptionHelper.ThrowIfValueNotInEnum(typeof(A.ADSTYPEENUM), nvalue);
			AdsType type = AdsType.GetAdsType((A.ADSTYPEENUM)nvalue);
			// *** value
			AdsPropertyValue value = new AdsPropertyValue();
			value.ADsType = type.Type;
			// A self-closed value element is deserialized from the empty string, not skipped, so
			// the number of values is kept.
			if(reader.IsEmptyElement)
				value.PutObjectProperty(type.Type, type.Deserialize(string.Empty));
			else
				value.PutObjectProperty(type.Type, type.Deserialize(reader.ReadString()));
			return value;
		}
		#endregion
	}
}
