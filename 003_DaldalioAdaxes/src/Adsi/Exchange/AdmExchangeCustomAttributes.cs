using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Xml.Serialization;
using Daldalio.Adaxes.Adsi.Resources;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Utils.ValueReferences;

namespace Daldalio.Adaxes.Adsi.Exchange
{
    /// <summary>
    /// Represents Exchange custom attributes.
    /// </summary>
    [Serializable]
    public class AdmExchangeCustomAttributes : ExchangeParametersContainer, IAdmExchangeCustomAttributes
    {
        #region Constants

        /// <summary>
        /// The minimal valid index of a custom attribute.
        /// </summary>
        public const int MinIndexInternal = 1;

        /// <summary>
        /// The maximum valid index of a custom attribute.
        /// </summary>
        public const int MaxIndexInternal = 15;

		#endregion

		#region Constructor

		/// <summary>
		/// Constructs AdmExchangeCustomAttributes instance.
		/// </summary>
		public AdmExchangeCustomAttributes()
		{
			// One parameter is registered per index from 1 to 15, so every later lookup by
			// BuildAttributeName finds its key and the cast in GetCustomAttributeParameter never
			// sees a missing entry.
			for (int i = MinIndexInternal; i <= MaxIndexInternal; i++)
			{
				// The dictionary key and the parameter's own attribute name are the same string,
				// for example "extensionAttribute7" for index 7.
				string key = BuildAttributeName(i);
				StringValueExchangeParameter value = CreateCustomAttributeParameter(i);
				Parameters.Add(key, value);
			}
		}

		#endregion

        #region IAdmExchangeCustomAttributes Members 

		/// <summary>
		/// Gets the minimal valid index of a custom attribute.
		/// </summary>
		public int MinIndex
		{
			get { return MinIndexInternal; }
		}      

		/// <summary>
		/// Gets the maximum valid index of a custom attribute.
		/// </summary>
		public int MaxIndex
		{
			get { return MaxIndexInternal; }
		}        

        /// <summary>
        /// Builds the <em>extensionAttributeN</em> string for custom attribute index. 
        /// </summary>
        /// <param name="indexArg">
        /// A value specifying the index of a custom attribute (from 1 up to 15, inclusively).
        /// </param>
        /// <returns>
        /// The string that represents the <em>extensionAttributeN</em> for custom attribute index.
        /// </returns>
        /// <exception cref="ArgumentOutOfRangeException">
        /// <em>indexArg</em> is less than 1 or greater than 15.
        /// </exception>
        public string BuildAttributeName(int indexArg)
		{
			// Indexes are 1-based and both ends are inclusive; 0 and 16 are rejected so that no
			// key is ever built outside the fifteen registered ones.
			if(indexArg < MinIndexInternal || indexArg > MaxIndexInternal)
			{
				throw new ArgumentOutOfRangeException("indexArg");
			}

			return GetCustomAttributeName(indexArg);
		}

        /// <summary>
        /// Gets the value of custom attribute corresponding to the indicated index.
        /// </summary>
        /// <param name="indexArg">
        /// A value specifying the index of a custom attribute (from 1 up to 15, inclusively).
        /// </param>
        /// <returns>
        /// The value of custom attribute.
        /// </returns>
        /// <exception cref="ArgumentOutOfRangeException">
        /// <em>indexArg</em> is less than 1 or greater than 15.
        /// </exception>
        public string GetCustomAttribute(int indexArg)
		{
			if(indexArg < MinIndexInternal || indexArg > MaxIndexInternal)
			{
				throw new ArgumentOutOfRangeException("indexArg");
			}

			// The range check runs before the lookup, so an out-of-range index raises
			// ArgumentOutOfRangeException rather than a missing-key error from the parameter
			// dictionary.
			return GetCustomAttributeParameter(indexArg).Value;
		}

        /// <summary>
        /// Sets the value of custom attribute corresponding to the indicated index.
        /// </summary>
        /// <param name="indexArg">
        /// A value specifying the index of a custom attribute (from 1 up to 15, inclusively).
        /// </param>
        /// <param name="valueArg">
        /// The value of custom attribute.
        /// </param>
        /// <exception cref="ArgumentOutOfRangeException">
        /// <em>indexArg</em> is less than 1 or greater than 15.
        /// </exception>
        /// <exception cref="ApplicationException">
        /// An error occurs during setting because of internal reasons.
        /// </exception>
        /// <exception cref="System.Runtime.InteropServices.COMException">
        /// A known COM error occurs.
        /// </exception>
        public void SetCustomAttribute(int indexArg, string valueArg)
		{
			if(indexArg < MinIndexInternal || indexArg > MaxIndexInternal)
			{
				throw new ArgumentOutOfRangeException("indexArg");
			}

			GetCustomAttributeParameter(indexArg).Value = valueArg;
		}

        /// <summary>
        /// Gets a value that determines whether the corresponding custom attribute can be edited.
        /// </summary>
        /// <param name="indexArg">
        /// A value specifying the index of a custom attribute (from 1 up to 15, inclusively).
        /// </param>
        /// <returns>
        /// <see langword="true"/> if the corresponding custom attribute can be edited, 
        /// <see langword="false"/> otherwise.
        /// </returns>
        /// <exception cref="ArgumentOutOfRangeException">
        /// <em>indexArg</em> is less than 1 or greater than 15.
        /// </exception>
        public bool GetCustomAttributeModificationEnabled(int indexArg)
		{
			if(indexArg < MinIndexInternal || indexArg > MaxIndexInternal)
			{
				throw new ArgumentOutOfRangeException("indexArg");
			}

			return GetCustomAttributeParameter(indexArg).ModificationEnabled;
		}

        /// <summary>
        /// Sets a value that determines whether the corresponding custom attribute can be edited.
        /// </summary>
        /// <param name="indexArg">
        /// A value specifying the index of a custom attribute (from 1 up to 15, inclusively).
        /// </param>
        /// <param name="valueArg">
        /// <see langword="true"/> indicates that the corresponding custom attribute can be edited,
        ///  <see langword="false"/> otherwise.
        /// </param>
        /// <exception cref="ArgumentOutOfRangeException">
        /// <em>indexArg</em> is less than 1 or greater than 15.
        /// </exception>
        public void SetCustomAttributeModificationEnabled(int indexArg, bool valueArg)
		{
			if(indexArg < MinIndexInternal || indexArg > MaxIndexInternal)
			{
				throw new ArgumentOutOfRangeException("indexArg");
			}

			GetCustomAttributeParameter(indexArg).ModificationEnabled = valueArg;
		}

        /// <exception cref="ArgumentNullException">
        /// <em>propertyListArg</em> is a <see langword="null"/> reference.
        /// </exception>
        /// <exception cref="System.Runtime.InteropServices.COMException">
        /// A known COM error occurs.
        /// </exception>
        public void LoadFromPropertyList(IAdmPropertyList propertyListArg)
        {
            if (propertyListArg == null)
            {
                throw new ArgumentNullException("propertyListArg");
            }

            // The caller's list is copied into a serializable list first, and loading runs only
            // against that copy, so the shared serialization path never reads the caller's COM
            // object directly.
            IExchangeParametersPropertyList newPropertyList = new ExchangeParametersSerializablePropertyList();
            propertyListArg.CopyTo(newPropertyList);
            PropertyListSerializationContext serializationContext =
                new PropertyListSerializationContext(newPropertyList);
            LoadFromPropertyList(serializationContext);
        }

        /// <exception cref="ArgumentNullException">
        /// <em>propertyListArg</em> is a <see langword="null"/> reference.
        /// </exception>
        /// <exception cref="System.Runtime.InteropServices.COMException">
        /// A known COM error occurs.
        /// </exception>
        /// <exception cref="AppValidationException">
        /// There are invalid parameters.
        /// </exception>
        public void SaveToPropertyList(IAdmPropertyList propertyListArg, bool saveModificationsOnly)
        {
            if (propertyListArg == null)
            {
                throw new ArgumentNullException("propertyListArg");
            }

            // Saving writes into a fresh list and copies it to the caller only after
            // SaveToPropertyList returns; if validation throws, the caller's list is left
            // untouched.
            ExchangeParametersSerializablePropertyList newPropertyList = new ExchangeParametersSerializablePropertyList();
            PropertyListSerializationContext serializationContext =
                new PropertyListSerializationContext(newPropertyList);
            SaveToPropertyList(serializationContext, saveModificationsOnly);
            ((IAdmPropertyList)newPropertyList).CopyTo(propertyListArg);
        }

        #endregion

        #region Overrides

        internal override void ResolveValueReferences(ResolveValueReferenceContext context,
            string targetObjectType,
            List<string> warnings)
        {
            // Each parameter resolves its value references under its own extensionAttributeN name,
            // so a warning can be traced back to the exact attribute it came from.
            for(int i = MinIndexInternal; i <= MaxIndexInternal; i++)
            {
                StringValueExchangeParameter customAttributeParam = GetCustomAttributeParameter(i);
                string customAttributeName = GetCustomAttributeName(i);
                customAttributeParam.ResolveContainedValueReferences(context, customAttributeName, warnings);
            }
        }

        #endregion

        /// <summary>
        /// Returns the <c>extensionAttributeN</c> for the custom
        /// attribute at the specified index.
        /// </summary>
        /// <param name="index">
        /// The custom attribute index.
        /// </param>
        /// <returns>
        /// The <c>extensionAttributeN</c> where <c>N</c> is the custom attribute 
        /// <paramref name="index"/>.
        /// </returns>
        public static string GetCustomAttributeName(int index)
		{
			// Invariant formatting keeps the suffix as plain digits under any current culture, for
			// example 12 becomes "extensionAttribute12".
			string cultureInvariantFormatted = index.ToString(CultureInfo.InvariantCulture);
            return "extensionAttribute" + cultureInvariantFormatted;
		}

		/// <summary>
		/// BuildAttributeName repeats the range check here, so an internal caller with a bad index
		/// fails the same way public callers do.
		/// </summary>
		private StringValueExchangeParameter GetCustomAttributeParameter(int index)
		{
			string key = BuildAttributeName(index);
			return (StringValueExchangeParameter)Parameters[key];
		}

		private static StringValueExchangeParameter CreateCustomAttributeParameter(int index)
		{
			return new StringValueExchangeParameter(GetCustomAttributeName(index));
		}
    }
}
