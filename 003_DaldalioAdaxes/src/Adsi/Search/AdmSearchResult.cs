using System;
using System.Collections;
using System.Runtime.InteropServices;

using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.ColumnValues;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Interop.Adsi.Search;
using Daldalio.Adaxes.Adsi.Resources;
using Daldalio.Adaxes.Interop.Adsi.Cache;

namespace Daldalio.Adaxes.Adsi.Search
{
    /// <summary>
    /// Represents result of directory search operation for single object.
    /// </summary>
    [Serializable]
    [ComVisible(true)]
    [Guid("C1EDEBBC-D327-4531-86A0-D91E9C544FBC")]
    public sealed class AdmSearchResult : IAdmSearchResult, IEnumerable
    {
        /// <summary>
        /// HRESULT codes passed to COM clients through DirectoryComException.
        /// </summary>
        const int E_ADS_PROPERTY_NOT_FOUND = unchecked((int)0x8000500D);
        const int E_ADS_BAD_PARAMETER = unchecked((int)0x80005008);

        AdsPath adsPath;
        AdmSearchResultPropertyCollection properties;




        /// <summary>
        /// Constructor.
        /// </summary>
        public AdmSearchResult()
        {
            this.properties = new AdmSearchResultPropertyCollection();
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="adsPath">ADSI path.</param>
        public AdmSearchResult(AdsPath adsPath)
            : this()
        {
            this.adsPath = adsPath;
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="searchResult">Search result.</param>
        public AdmSearchResult(IAdmSearchResult searchResult)
            : this()
        {
            if (searchResult == null)
                throw new ArgumentNullException("searchResult");

            if (searchResult.AdsPath != null)
            {
                this.adsPath = new AdsPath(searchResult.AdsPath);
            }

            // Each property is rebuilt with its own value array. The elements themselves are still
            // shared. The cast throws if a source property's Values is not an object[].
            for (int i = 0; i < searchResult.Count; i++)
            {
                IAdmSearchResultProperty prop = searchResult.GetPropertyByIndex(i);
                this.properties.Add(new AdmSearchResultProperty(prop.Name, prop.AdsType, (object[])prop.Values));
            }
        }




        #region IAdmSearchResult Members

        string IAdmSearchResult.AdsPath
        {
            get
            {
                // A missing path is reported to COM as null.
                return this.AdsPath == null ? null : this.AdsPath.ToString();
            }
            set
            {
                // An empty string clears the path instead of being parsed.
                this.AdsPath = String.IsNullOrEmpty(value) ? null : new AdsPath(value);
            }
        }
        /// <summary>
        /// Gets AdsPath value.
        /// </summary>
        public string Name
        {
            get
            {
                // Needs a path to be set. Paths that are not DN paths are returned whole.
                if (this.adsPath.PathType != AdsPathType.DN)
                {
                    return this.adsPath.Path;
                }

                DN dn = new DN(this.adsPath.DN);
                // Only the leaf RDN value is used. For example, with "CN=John,OU=Staff,DC=x" the
                // name is "John", once the suffix is removed.
                return Transform.RemoveNonReadableSuffixFromRdnValue(dn.Leaf.Value);
            }
        }
        /// <summary>
        /// Gets the value of objects' 'objectClass' attribute that is
        /// defined at its most bottom level.
        /// </summary>
        public string ObjectType
        {
            get
            {
                if (this.properties.Contains("objectClass"))
                {
                    AdmSearchResultProperty property = this.properties["objectClass"];
                    int count = property.Values.Count;
                    if (count > 0)
                    {
                        // The last value is taken as the most specific class. For example, with
                        // top, person, organizationalPerson, user the result is "user".
                        return (string)property.Values[count - 1];
                    }
                }

                // With no objectClass, or an empty one, the object is treated as the base class.
                return "top";
            }
        }

        /// <summary>
        /// Returns True if the object is a container for deleted AD objects
        /// or if it is a deleted AD object.
        /// </summary>
        public bool IsDeleted
        {
            get
            {
                if (!this.properties.Contains("isDeleted"))
                    return false;
                object objValue = this.properties["isDeleted"].Value;
                if (objValue == null)
                    return false;
                // A value that is not a bool counts as not deleted, rather than throwing.
                try
                {
                    return (bool)objValue;
                }
                catch (InvalidCastException)
                {
                    return false;
                }
            }
        }

        int IAdmSearchResult.Count
        {
            get
            {
                return this.Properties.Count;
            }
        }

        IAdmSearchResultProperty IAdmSearchResult.GetPropertyByName(string propNameArg)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(propNameArg, "propName");
            if (!this.Properties.Contains(propNameArg))
                throw new DirectoryComException(ExceptionHelper.FormatMessage(AdsiStrings.ErrorSearchResultNotContainPropertyTemplate, propNameArg), E_ADS_PROPERTY_NOT_FOUND);
            return this.Properties[propNameArg];
        }

        IAdmSearchResultProperty IAdmSearchResult.GetPropertyByIndex(int indexArg)
        {
            // Valid indexes are 0 to Count - 1. Anything else is a COM bad-parameter error, not an
            // ArgumentOutOfRangeException.
            if (indexArg < 0 || indexArg >= this.Properties.Count)
            {
                throw new DirectoryComException(AdsiStrings.ErrorParameterMustNotBeNegativeOrGreater, E_ADS_BAD_PARAMETER);
            }
            return this.Properties[indexArg];
        }

        void IAdmSearchResult.Add(IAdmSearchResultProperty propertyArg)
        {
            if (propertyArg == null)
                throw new ArgumentNullException("propertyArg");
            AdmSearchResultProperty property =
                new AdmSearchResultProperty(propertyArg.Name, propertyArg.AdsType, (object[])propertyArg.Values);
            // Names are keys compared case-insensitively. Adding a name that already exists throws
            // ArgumentException; PutProperty replaces instead.
            this.Properties.Add(property);
        }
        public void AddEx(string propertyNameArg, ADSTYPEENUM propertyTypeArg, object propertyValuesArg)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(propertyNameArg, "propertyNameArg");
            AdmSearchResultProperty property = new AdmSearchResultProperty 
                { Name = propertyNameArg, AdsType = propertyTypeArg };
            if (propertyValuesArg != null)
            {
                // Only an exact object[] is split into separate values. Any other array, such as a
                // byte[] GUID, is kept as one value.
                if (propertyValuesArg.GetType() == typeof(object[]))
                {
                    foreach (object val in (object[])propertyValuesArg)
                    {
                        property.Values.Add(val);
                    }
                }
                else
                {
                    property.Values.Add(propertyValuesArg);
                }
            }
            this.properties.Add(property);
        }

        void IAdmSearchResult.Remove(string propNameArg)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(propNameArg, "propName");
            this.Properties.Remove(propNameArg);
        }

        void IAdmSearchResult.PutProperty(IAdmSearchResultProperty propertyArg)
        {
            if (propertyArg == null)
                throw new ArgumentNullException("propertyArg");
            AdmSearchResultProperty property =
                new AdmSearchResultProperty(propertyArg.Name, propertyArg.AdsType, (object[])propertyArg.Values);
            // Remove first so that a property with the same name (in any case) is replaced rather
            // than causing a duplicate-key error.
            if (this.Properties.Contains(property.Name))
            {
                this.Properties.Remove(property.Name);
            }
            this.Properties.Add(property);
        }

        /// <summary>
        /// Добавляет в результат поиска атрибуты из массива <paramref name="propertyNamesArg"/> с 
        /// пустыми значениями, если каких-либо из них нет в результатах поиска.
        /// </summary>
        /// <param name="propertyNamesArg">Массив имен атрибутов.</param>
        /// <param name="skipAdaxesCalculatedPropertiesArg">
        /// Если <b>true</b>, атрибуты, которые Adaxes вычисляет самостоятельно и не обращается к AD,
        /// не будут включены в результат поиска с пустыми значениями.
        /// </param>
        public void AddEmptyValuesForNonExistingProperties(string[] propertyNamesArg, bool skipAdaxesCalculatedPropertiesArg)
        {
            if (propertyNamesArg == null || propertyNamesArg.Length == 0)
                return;

            foreach (string propName in propertyNamesArg)
            {
                // Only missing names are added. When skipping is on, Adaxes-calculated attributes
                // and virtual columns are also left out.
                if (!this.properties.Contains(propName) 
                    && (!skipAdaxesCalculatedPropertiesArg || 
                            (!AttributeNames.AdaxesCalculatedAttributes.Contains(propName)
                            && !VirtualColumns.Instance.IsVirtualColumn(propName))))
                {
                    // Placeholder with an unknown type and no values, so readers see "present but
                    // empty" instead of "absent".
                    this.AddEx(propName, ADSTYPEENUM.ADSTYPE_UNKNOWN, null);
                }
            }
        }

        /// <summary>
        /// Returns True if search result contains specified property.
        /// </summary>
        /// <param name="propertyNameArg">Property name.</param>
        public bool ContainsProperty(string propertyNameArg)
        {
            return this.properties.Contains(propertyNameArg);
        }
        public IAdmSearchResult Clone(bool clonePathAndValuesArg)
        {
            if (clonePathAndValuesArg)
            {
                // A deep copy: new property objects and value lists. The value objects themselves
                // are not cloned.
                return new AdmSearchResult(this);
            }
            else
            {
                // A shallow copy: the AdsPath instance and the property objects are shared, so
                // changing a property's values here also changes the source.
                AdmSearchResult result = 
                    new AdmSearchResult
                    {
                        adsPath = this.adsPath
                    };
                foreach (AdmSearchResultProperty syncProp in this.Properties)
                {
                    //don't clone values and type, just use the same object references
                    result.Properties.Add(syncProp);
                }
                return result;
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.Properties.GetEnumerator();
        }
        #endregion



        /// <summary>
        /// Gets or sets ADSI path.
        /// </summary>
        public AdsPath AdsPath
        {
            get
            {
                return this.adsPath;
            }
            set
            {
                this.adsPath = value;
            }
        }

        /// <summary>
        /// Gets collection of properties in the result of search operation.
        /// </summary>
        public AdmSearchResultPropertyCollection Properties
        {
            get
            {
                return this.properties;
            }
        }




        /// <summary>
        /// Converts <see cref="IAdmSearchResult"/> object to the <see cref="AdmSearchResult"/>.
        /// </summary>
        /// <param name="searchResult">Object to convert.</param>
        public static AdmSearchResult ToAdmSearchResult(IAdmSearchResult searchResult)
        {
            if (searchResult == null)
            {
                throw new ArgumentNullException("searchResult");
            }

            // If the argument is already an AdmSearchResult, the same instance is returned, not a
            // copy. Changes made through the result affect the argument.
            var result = searchResult as AdmSearchResult;
            if (result == null)
            {
                result = new AdmSearchResult(searchResult);
            }
            return result;
        }




        /// <summary>
        /// Extracts value of the specified property from provided search result.
        /// </summary>
        /// <param name="searchResult">Search result.</param>
        /// <param name="propertyName">Property name.</param>
        public static object ExtractValue(IAdmSearchResult searchResult, string propertyName)
        {
            IList values = ExtractValues(searchResult, propertyName);
            // Returns null both when the property is missing and when it has no values.
            if (values?.Count > 0)
                return values[0];
            return null;
        }

        /// <summary>
        /// Extracts all values of the specified property from provided search result.
        /// </summary>
        /// <param name="searchResult">Search result object.</param>
        /// <param name="propertyName">Property name.</param>
        /// <returns>
        /// Can return empty array if a property exists, but has no values.
        /// </returns>
        public static IList ExtractValues(IAdmSearchResult searchResult, string propertyName)
        {
            if (searchResult == null)
                throw new ArgumentNullException(nameof(searchResult));

            ExceptionHelper.ThrowIfNullOrEmpty(propertyName, nameof(propertyName));

            var admSearchResult = searchResult as AdmSearchResult;
            if (admSearchResult == null)
            {
                // For other implementations this returns a copied array. For AdmSearchResult it
                // returns the live list, so writing to it changes the result.
                return searchResult.ContainsProperty(propertyName) ?
                    (object[])searchResult.GetPropertyByName(propertyName).Values : null;
            }
            else
            {
                return admSearchResult.Properties.Contains(propertyName) ?
                    admSearchResult.Properties[propertyName].Values : null;
            }
        }

        /// <summary>
        /// Extracts value of Guid type from the specified property
        /// of provided search result.
        /// </summary>
        /// <param name="searchResult">Search result.</param>
        /// <param name="propertyName">Property name.</param>
        public static Guid? ExtractGuidValue(IAdmSearchResult searchResult, string propertyName)
        {
            object value = ExtractValue(searchResult, propertyName);
            if (value == null)
                return null;
            byte[] bytes = value as byte[];
            if (bytes == null)
                return null;
            // The Guid constructor needs exactly 16 bytes and throws ArgumentException otherwise.
            return new Guid(bytes);
        }


		/// <summary>
		/// Get values of attribute of type <typeparamref name="T"/> with the specified name.
		/// </summary>
		/// <typeparam name="T">Attribute value type.</typeparam>
		/// <param name="propertyName">Name of the property whose values to get.</param>
		/// <returns>
        /// Array of attribute values of specified type. 
        /// If the desired attribute exists, but has no values,
        /// returns an empty array.
        /// <value>Null</value> if the search result doesn't contain such attribute.
		/// </returns>
		public T[] GetValues<T>(string propertyName)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(propertyName, nameof(propertyName));
            if (!this.Properties.Contains(propertyName))
                return null;
            var property = this.Properties[propertyName];
            var values = property.Values;
            // An existing property with no values gives an empty array. Only a missing property
            // gives null.
            if (values.Count == 0)
                return Array.Empty<T>();
            var result = new T[values.Count];
            for (int i = 0; i < values.Count; i++)
            {
                // A direct cast with no conversion. A value of another type throws
                // InvalidCastException.
                result[i] = (T)values[i];
            }
			return result;
        }

		/// <summary>
		/// Get value of attribute of type <typeparamref name="T"/> with the specified name.
		/// </summary>
		/// <typeparam name="T">Attribute value type.</typeparam>
		/// <returns>
        /// The first attribute value of type <typeparamref name="T"/>.
        /// <value>Null</value> if the search result doesn't contain such attribute, 
        /// or if the desired attribute exists, but has no values.
		/// </returns>
		public T GetValue<T>(string propertyName)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(propertyName, nameof(propertyName));
            if (!this.Properties.Contains(propertyName))
                return default(T);
            var values = this.Properties[propertyName].Values;
            if (values.Count == 0)
                return default(T);
            return (T)values[0];
        }

        /// <summary>
        /// Gets value of Guid type from the specified property of current search result.
        /// Returns null if the search result doesn't contain such a property.
        /// </summary>
        /// <param name="propertyName">Property name.</param>
        public Guid? GetGuidValue(string propertyName)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(propertyName, nameof(propertyName));
            byte[] bytes = this.GetValue<byte[]>(propertyName);
            if (bytes == null)
                return null;
            // Throws if the stored byte[] is not 16 bytes long.
            return new Guid(bytes);
        }

        /// <summary>
        /// Gets value of Sid type from the specified property of current search result.
        /// Returns null if the search result doesn't contain such a property.
        /// </summary>
        /// <param name="propertyName">Property name.</param>
        public Sid GetSidValue(string propertyName)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(propertyName, nameof(propertyName));
            byte[] bytes = this.GetValue<byte[]>(propertyName);
            if (bytes == null)
                return null;
            // The SID is read starting at byte 0 of the stored value.
            return new Sid(bytes, 0);
        }
	}
}
