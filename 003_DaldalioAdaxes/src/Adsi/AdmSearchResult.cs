using System.Collections;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Adsi.Resources;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Adsi
{
	/// <summary>
	/// The class represents a single search result.
    /// </summary>
    [System.Serializable]
	[Guid("C1EDEBBC-D327-4531-86A0-D91E9C544FBC")]
	[ComVisible(true)]
	public sealed class AdmSearchResult
        : IAdmSearchResult3
        , IAdmSearchResult2
        , IAdmSearchResult
        , System.Collections.IEnumerable
    {
		/// <summary>
		/// Initializes a new instance of the <see cref="T:AdmSearchResult"/> class.
		/// </summary>
		public AdmSearchResult()
		{
			// The property collection is always created here, so Properties is never null for
			// instances built through these constructors.
			this.properties = new AdmSearchResultPropertyCollection();
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="AdmSearchResult"/> class.
		/// </summary>
		public AdmSearchResult(AdsPath adsPath) : this()
		{
			this.adsPath = adsPath;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="T:AdmSearchResult"/> class.
		/// </summary>
		/// <param name="searchResult">
		/// A search result dta will be copied from.
		/// </param>
		public AdmSearchResult(IAdmSearchResult searchResult)
			: this()
		{
			// Properties are copied as fresh AdmSearchResultProperty objects; Values must come
			// back as object[] or the cast throws.
			if (searchResult == null) {
				throw new System.ArgumentNullException("searchResult");
			}

			if (searchResult.AdsPath != null) {
				this.adsPath = new AdsPath(searchResult.AdsPath);
			}
			
			// Duplicate names, compared without regard to case, make Add throw from the keyed
			// collection.
			for (int i = 0; i < searchResult.Count; ++i) {
				IAdmSearchResultProperty curProperty = searchResult.GetPropertyByIndex(i);
				this.properties.Add(new AdmSearchResultProperty(
					curProperty.Name, curProperty.AdsType, (object[])curProperty.Values)
				);
			}
		}

		#region Implementation of IAdmSearchResult

		/// <summary>
		/// Defines the ADsPath of the object the current instance refers to.
		/// </summary>
		/// <value>
		/// Contains a string representation of an ADsPath of the object the
		/// current instance refers to.
		/// </value>
		string IAdmSearchResult.AdsPath
		{
			get {
				// A null path comes out as null; an empty string going in is stored as null as
				// well.
				if (this.AdsPath == null) {
					return null;
				}
				return this.AdsPath.ToString();
			}
			set {
				if (string.IsNullOrEmpty(value)) {
					this.AdsPath = null;
				} else {
					this.AdsPath = new AdsPath(value);
				}
			}
		}

		/// <summary>
		/// Determines the number of properties in the search result.
		/// </summary>
		/// <value>
		/// The <see cref="System.Int32"/> value that contains the number of
		/// properties in the search result.
		/// </value>
		int IAdmSearchResult.Count { get { return this.Properties.Count; } }

		/// <summary>
		/// Finds the property of the searching result by its name.
		/// </summary>
		/// <param name="propName">The property name.</param>
		/// <returns>
		/// An object that implements the <see cref="IAdmSearchResultProperty"/>
		/// interface and represents the named property of the directory object.
		/// </returns>
		IAdmSearchResultProperty IAdmSearchResult.GetPropertyByName(string propName)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(propName, "propName");

			// A missing property is reported with the ADSI property-not-found HRESULT, not as a
			// null result, so COM callers get a standard error code.
			if (!this.Properties.Contains(propName)) {
				throw new DirectoryComException(
					ExceptionHelper.FormatMessage(
						AdsiStrings.ErrorSearchResultNotContainPropertyTemplate,
						propName),
					ComHresult.E_ADS_PROPERTY_NOT_FOUND);
			}

			return this.Properties[propName];
		}
		
		/// <summary>
		/// Finds the property of the searching result by its index.
		/// </summary>
		/// <param name="index">The property index.</param>
		/// <returns>
		/// An object that implements the <see cref="IAdmSearchResultProperty"/>
		/// interface and represents the named property of the directory object.
		/// </returns>
		IAdmSearchResultProperty IAdmSearchResult.GetPropertyByIndex(int index)
		{
            const int BadParameter = unchecked((int)0x80005008);
			// Valid indexes run from 0 to Count - 1; anything else is reported as a COM
			// bad-parameter error.
			if (index < 0 || index >= this.Properties.Count) {
				throw new DirectoryComException(
					AdsiStrings.ErrorParameterMustNotBeNegativeOrGreater,
					BadParameter);
			}
			return this.Properties[index];
		}

		/// <summary>
		/// Adds a property to the searching result.
		/// </summary>
		/// <param name="property">
		/// The search result property to add.
		/// </param>
		void IAdmSearchResult.Add(IAdmSearchResultProperty property)
		{
			if (property == null) {
				throw new System.ArgumentNullException("property");
			}

			// The property is copied so the caller's object is not kept; adding a name that
			// already exists throws.
			AdmSearchResultProperty newProperty = new AdmSearchResultProperty(
				property.Name, property.AdsType, (object[])property.Values);
			this.Properties.Add(newProperty);
		}

		/// <summary>
		/// Removes a property from the searching result by the property name.
		/// </summary>
		/// <param name="propName">
		/// The name of the property to remove.
		/// </param>
		void IAdmSearchResult.Remove(string propName)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(propName, "propName");
			this.Properties.Remove(propName);
		}

		/// <summary>
		/// Sets a property of the search result.
		/// </summary>
		/// <param name="property">
		/// The search result property to set.
		/// If the specified property has been previously added to search result,
		/// it replaces the previously added property.
		/// </param>
		void IAdmSearchResult.PutProperty(IAdmSearchResultProperty property)
		{
			if (property == null) {
				throw new System.ArgumentNullException("property");
			}

			AdmSearchResultProperty newProperty = new AdmSearchResultProperty(
				property.Name, property.AdsType, (object[])property.Values);
			// Replacing means removing the old entry and adding the new one, so the property moves
			// to the end of the index order.
			if (this.Properties.Contains(newProperty.Name)) {
				this.Properties.Remove(newProperty.Name);
			}
			this.Properties.Add(newProperty);
		}

		#endregion

		#region Public Properties

		/// <summary>
		/// Gets the searched object name.
		/// The returned string is a value of the last adsPath component.
		/// </summary>
		public string Name
		{
			get {
				// Only DN-style paths are parsed; for other path types the whole path string is
				// returned. This getter needs adsPath to be non-null.
				if (this.adsPath.PathType != AdsPathType.DN) {
					return this.adsPath.Path;
				} else {
					Daldalio.Adaxes.Ldap.DN dn = new Daldalio.Adaxes.Ldap.DN(this.adsPath.DN);
					return dn.Leaf.Value;
				}
			}
		}

		/// <summary>
		/// The ObjectType property.
		/// The string returned is a last value of multi-valued "objectClass" attribute.
		/// </summary>
		public string ObjectType
		{
			get {
				// The last objectClass value is used as the most specific class, for example
				// "user" from top, person, organizationalPerson, user.
				if (this.properties.Contains("objectClass")) {
					AdmSearchResultProperty objectClassProperty = this.properties["objectClass"];
					int valuesCount = objectClassProperty.Values.Count;
					if (valuesCount > 0) {
						return (string)objectClassProperty.Values[valuesCount - 1];
					}
				}
				// When objectClass is missing or empty, the base class name "top" is returned.
				return "top";
            }
		}

		#endregion

		#region Adding new results
		
		/// <summary>
		/// Adds a new property to the search result.
		/// </summary>
		/// <param name="propertyNameArg">The property name.</param>
		/// <param name="propertyTypeArg">The property data type.</param>
		/// <param name="propertyValuesArg">The property actual value(s).</param>
		public void AddEx(
			string propertyNameArg,
			ADSTYPEENUM propertyTypeArg,
			object propertyValuesArg)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(propertyNameArg, "propertyNameArg");

			AdmSearchResultProperty property = new AdmSearchResultProperty();
			property.Name = propertyNameArg;
			property.AdsType = propertyTypeArg;

			if (propertyValuesArg != null) {
				// Only an exact object[] is spread into separate values; any other type, including
				// other array types, is stored as one value.
				if (propertyValuesArg.GetType() == typeof(object[])) {
					foreach (object val in (object[])propertyValuesArg) {
						property.Values.Add(val);
					}
				} else {
					property.Values.Add(propertyValuesArg);
				}
			}

			// The property is added even when there are no values; a name already present makes
			// Add throw.
			this.properties.Add(property);
		}

		/// <summary>
		/// Adds the passed attributes to the search result with empty vales in case
		/// if the passed attributes are not present in the search result.
		/// </summary>
		/// <param name="propertyNamesArg">The array of property names to add.</param>
		/// <param name="skipAdaxesCalculatedPropertiesArg">
		/// Identifies whether to skip names of properties calculated by Adaxes in case
		/// whey are not present in the search result.
		/// </param>
		public void AddEmptyValuesForNonExistingProperties(
			string[] propertyNamesArg,
			bool skipAdaxesCalculatedPropertiesArg)
		{
			if (propertyNamesArg == null || propertyNamesArg.Length == 0) {
				return;
			}

			foreach (string propertyName in propertyNamesArg) {
				// Each name is added only when it is not present yet; product-calculated
				// attributes and virtual columns are skipped only when the flag is set.
				if (!this.properties.Contains(propertyName) &&
					(!skipAdaxesCalculatedPropertiesArg ||
						(!AttributeNames.AdaxesCalculatedAttributes.Contains(propertyName)
						&& !ColumnValues.AdaxesVirtualColumns.Instance.IsVirtualColumn(propertyName)))
					)
				{
					// Placeholders get type ADSTYPE_UNKNOWN and no values, so ExtractValue returns
					// null for them.
					this.AddEx(propertyName, ADSTYPEENUM.ADSTYPE_UNKNOWN, null);
				}
			}
		}

		/// <summary>
		/// Determines if the object has a property with the defined name.
		/// </summary>
		/// <param name="propertyNameArg">Name of the property to be checked.</param>
		/// <returns>
		/// True if the <see cref="AdmSearchResult"/> object contains an <see cref="AdmSearchResultProperty"/>
		/// object with the specified name; otherwise, false.
		/// </returns>
		public bool ContainsProperty(string propertyNameArg)
		{
			return this.properties.Contains(propertyNameArg);
		}

		/// <summary>
		/// Defines whether the search result is deleted.
		/// </summary>
		public bool IsDeleted
		{
			get {
				if (!properties.Contains("isDeleted")) {
					return false;
				}

				// A missing or null isDeleted value counts as not deleted.
				object deletedAttributeValue = properties["isDeleted"].Value;
				if (deletedAttributeValue == null) {
					return false;
				}

				// A value that is not a boxed bool, such as a string, is treated as not deleted
				// instead of throwing.
				try {
					return (bool)deletedAttributeValue;
				} catch (System.InvalidCastException) {
					return false;
				}
            }
		}

		#endregion

		#region IEnumerator Members

		/// <summary>
		/// Creates a copy of the <see cref="AdmSearchResult"/> object.
		/// </summary>
		public IAdmSearchResult Clone(bool clonePathAndValuesArg)
		{
			// True makes a copy through the copy constructor, with a new path and new property
			// objects; false makes a shallow copy.
			if (clonePathAndValuesArg) {
				return new AdmSearchResult(this);
			} else {
				AdmSearchResult result = new AdmSearchResult();
				// The shallow copy shares the AdsPath and each property object, so a change to a
				// property's values shows in both results.
				result.adsPath = this.adsPath;

				foreach (AdmSearchResultProperty curProperty in this.Properties) {
					result.Properties.Add(curProperty);
				}

				return result;
			}
		}

		System.Collections.IEnumerator IEnumerable.GetEnumerator()
		{
			return this.Properties.GetEnumerator();
		}

		#endregion

		#region Public Properties

		/// <summary>
		/// Gets or sets ADsPath of the object referenced by this search result.
		/// </summary>
		public AdsPath AdsPath
		{
			get { return this.adsPath; }
			set { this.adsPath = value; }
		}
		private AdsPath adsPath;

		/// <summary>
		/// Gets the collection of properties present in this search result.
		/// </summary>
		public AdmSearchResultPropertyCollection Properties
		{
			get { return this.properties; }
		}
		private AdmSearchResultPropertyCollection properties;

		#endregion

		#region Other Not Exposed Methods

		/// <summary>
		/// Obtains an instance of the <see cref="AdmSearchResult"/> class that
		/// has the properties identical to the passed <paramref name="searchResult"/> object.
		/// If <paramref name="searchResult"/> is an instance of the
		/// <see cref="AdmSearchResult"/> class the passed object is returned;
		/// otherwise the new instance of the <see cref="AdmSearchResult"/> class is
		/// created with the properties identical to the ones of
		/// <paramref name="searchResult"/>
		/// </summary>
		/// <param name="searchResult">
		/// An instance of the object that implements the <see cref="IAdmSearchResult"/> interface.
		/// </param>
		/// <returns>
		/// An instance of the <see cref="AdmSearchResult"/>.
		/// </returns>
		public static AdmSearchResult ToAdmSearchResult(IAdmSearchResult searchResult)
		{
			if (searchResult == null) {
				throw new System.ArgumentNullException("searchResult");
			}

			// Returns the same instance when possible; otherwise the data is copied into a new
			// AdmSearchResult.
			var result = searchResult as AdmSearchResult;
			if (result == null) {
				result = new AdmSearchResult(searchResult);
			}

			return result;
		}

		/// <summary>
		/// Extracts properties's first value from a search result.
		/// </summary>
		/// <param name="searchResult">The searchResult.</param>
		/// <param name="propertyName">Name of the property.</param>
		public static object ExtractValue(IAdmSearchResult searchResult, string propertyName)
		{
			System.Collections.IList values = ExtractValues(searchResult, propertyName);
			if (values != null && values.Count > 0) {
				return values[0];
			}
			return null;
		}

		/// <summary>
		/// Extracts properties's values from a search result.
		/// </summary>
		/// <param name="searchResult">The searchResult.</param>
		/// <param name="propertyName">Name of the property.</param>
		public static System.Collections.IList ExtractValues(IAdmSearchResult searchResult, string propertyName)
		{
			if (searchResult == null) {
				throw new System.ArgumentNullException("searchResult");
			}

			ExceptionHelper.ThrowIfNullOrEmpty(propertyName, "propertyName");

			// Other implementations are reached through COM interfaces; the cast to
			// IAdmSearchResult2 throws if the object does not implement it.
			var result = searchResult as AdmSearchResult;
			if (result == null) {
				if (((IAdmSearchResult2)searchResult).ContainsProperty(propertyName)) {
					return (object[])searchResult.GetPropertyByName(propertyName).Values;
				}
			} else {
				if (result.Properties.Contains(propertyName)) {
					// For AdmSearchResult this is the live list, so changes to it alter the
					// result; other implementations return an array.
					return result.Properties[propertyName].Values;
				}
			}

			// Null means the property is absent, which is not the same as a property with no
			// values.
			return null;
		}

		/// <summary>
		/// Extracts GUID property's value from a search result.
		/// The method considers the type of the property value to be
		/// a byte array representing a GUID.
		/// </summary>
		/// <param name="searchResult">The search result.</param>
		/// <param name="propertyName">The name of the GUID property to extract.</param>
		public static System.Guid? ExtractGuidValue(IAdmSearchResult searchResult, string propertyName)
		{
			object value = ExtractValue(searchResult, propertyName);

			if (value == null) {
				return null;
			}

			// A value that is not a byte array gives null; a byte array whose length is not 16
			// makes the Guid constructor throw.
			byte[] guidBytes = value as byte[];
			if (guidBytes == null) {
				return null;
			}

			return new System.Guid(guidBytes);
		}

		#endregion
	}
}
