/*
 * Holds one named property of a search result: its ADS type and a mutable list of values. The
 * public Values list is the live backing list, so code that adds to it changes this property
 * directly, while the interface Values accessor returns a fresh array copy and, on set, replaces
 * the list contents in place.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;

using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Interop.Adsi.Search;
using Daldalio.Adaxes.Interop.Adsi.Cache;

namespace Daldalio.Adaxes.Adsi.Search
{
    /// <summary>
    /// Represents search result property.
    /// </summary>
	[Serializable]
    [ComVisible(true)]
    [Guid("72F917C9-646A-4eb4-9642-D456D1FEE792")]
    public sealed class AdmSearchResultProperty : IAdmSearchResultProperty
    {
        /// <summary>
        /// Backing store handed out by reference through Values; both constructors create it and
        /// nothing replaces it afterwards.
        /// </summary>
        ArrayList values;
        ADSTYPEENUM adsType;
        string name;


        /// <summary>
        /// Constructor.
        /// </summary>
        public AdmSearchResultProperty()
        {
            this.values = new ArrayList();
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="name">Property name.</param>
        /// <param name="adsType">Property type.</param>
        /// <param name="values">Values.</param>
        public AdmSearchResultProperty(string name, ADSTYPEENUM adsType, object[] values)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(name, "name");
            if (values == null)
                throw new ArgumentNullException("values");

            // Copies the caller's array into a new list, so later changes to that array do not
            // reach this property.
            this.values = new ArrayList(values);
            this.adsType = adsType;
            this.name = name;
        }




        /// <summary>
        /// Gets or sets name of this property.
        /// </summary>
        public string Name
        {
            get
            {
                return this.name;
            }
            set
            {
                this.name = value;
            }
        }

        /// <summary>
        /// Gets or sets ADS type of this property.
        /// </summary>
        public ADSTYPEENUM AdsType
        {
            get
            {
                return this.adsType;
            }
            set
            {
                this.adsType = value;
            }
        }


        object IAdmSearchResultProperty.Values
        {
            get
            {
                return this.values.ToArray();
            }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");
                var arr = value as object[];
                // A non-array value such as a single string is rejected here rather than wrapped,
                // unlike AddEx in AdmSearchResult, which wraps it as one value.
                if (arr == null)
                    throw new ParameterTypeExceptionBuilder(typeof(object[])).CreateException();
                // Clearing and refilling keeps the same list instance, so references obtained
                // earlier from Values see the new contents.
                this.values.Clear();
                this.values.AddRange(arr);
            }
        }

        /// <summary>
        /// Gets values of this property.
        /// </summary>
        public IList Values
        {
            get
            {
                return this.values;
            }
        }
        /// <summary>
        /// Gets first value of this property.
        /// </summary>
        public object Value
        {
            get
            {
                // An empty property yields null instead of throwing, which IsDeleted in
                // AdmSearchResult relies on.
                if (this.values.Count == 0)
                    return null;
                return this.values[0];
            }
        }
    }
}
