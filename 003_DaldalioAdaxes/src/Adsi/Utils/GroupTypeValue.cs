using System;
using System.Collections;
using System.Runtime.InteropServices;

using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Search;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Adsi.Utils
{
    /// <summary>
    /// Represents a group type from a directory.
    /// </summary>
    [Serializable]
    public readonly struct GroupTypeValue
    {
        private const int E_ADS_PROPERTY_NOT_FOUND = unchecked((int)0x8000500D);

        private readonly ADS_GROUP_TYPE_ENUM? onPremise;

        private readonly AzureADGroupType? azure;

        private readonly bool? azureSecurityEnabled;

        /// <summary>
        /// Initializes a new instance of the <see cref="GroupTypeValue"/> class from an <paramref name="searchResult"/>.
        /// </summary>
        /// <param name="searchResult">The search result containing type data.</param>
        public GroupTypeValue(IAdmSearchResult? searchResult)
        {
            // Reads all three properties. Any of them may be absent from the result, and an absent
            // property stays null.
            this.onPremise = Get<ADS_GROUP_TYPE_ENUM>(searchResult, "groupType");
            this.azure = Get<AzureADGroupType>(searchResult, "adm-AzureGroupType");
            this.azureSecurityEnabled = Get<bool>(searchResult, "adm-AzureSecurityEnabled");
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="GroupTypeValue"/> class from an <paramref name="obj"/>.
        /// </summary>
        /// <param name="obj">The directory object containing type data.</param>
        public GroupTypeValue(IAdmTop obj)
        {
            ExceptionHelper.ThrowIfNull(obj, nameof (obj));

            // A cloud object carries only the Azure properties and an on-premises object only
            // groupType. The fields that do not apply are left null.
            if (obj.DirectoryType == DirectoryType.AzureAD)
            {
                this.onPremise = null;
                this.azure = Get<AzureADGroupType>(obj, "adm-AzureGroupType");
                this.azureSecurityEnabled = Get<bool>(obj, "adm-AzureSecurityEnabled");
            }
            else
            {
                this.onPremise = Get<ADS_GROUP_TYPE_ENUM>(obj, "groupType");
                this.azure = null;
                this.azureSecurityEnabled = null;
            }
        }

        /// <summary>
        /// Gets an On-Premise group type.
        /// </summary>
        public ADS_GROUP_TYPE_ENUM? OnPremise => this.onPremise;

        /// <summary>
        /// Gets an Azure group type.
        /// </summary>
        public AzureADGroupType? Azure => this.azure;

        /// <summary>
        /// Gets a value indicating whether an Azure group is security-enabled.
        /// </summary>
        public bool? AzureSecurityEnabled => this.azureSecurityEnabled;

        /// <summary>
        /// Gets a value indicating whether a group is a security group.
        /// </summary>
        public bool? Security
        {
            get
            {
                // The on-premises type takes precedence. Security is then read from the
                // SECURITY_ENABLED bit, for example a global security group is true and a
                // distribution group is false.
                if (this.OnPremise.HasValue)
                    return (this.OnPremise & ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_SECURITY_ENABLED) != 0;

                if (this.Azure.HasValue)
                    return this.AzureSecurityEnabled;

                return null;
            }
        }

        /// <summary>
        /// Determines whether the specified <see cref="GroupTypeValue"/> is equal to the current instance.
        /// </summary>
        /// <param name="other">The <see cref="GroupTypeValue"/> to compare with the current instance.</param>
        /// <returns>
        /// <c>true</c> if the specified <see cref="GroupTypeValue"/> is equal to the current
        /// instance; otherwise, <c>false</c>.
        /// </returns>
        public bool Equals(GroupTypeValue other)
        {
            // Equality uses OnPremise, Azure and AzureSecurityEnabled. The hash uses only OnPremise
            // and Azure.
            return this.OnPremise == other.OnPremise && this.Azure == other.Azure &&
                this.AzureSecurityEnabled == other.AzureSecurityEnabled;
        }

        /// <summary>
        /// Determines whether the specified <see cref="object"/> is equal to the current instance.
        /// </summary>
        /// <param name="obj">The <see cref="object"/> to compare with the current instance.</param>
        /// <returns>
        /// <c>true</c> if the specified <see cref="object"/> is equal to the current
        /// instance; otherwise, <c>false</c>.
        /// </returns>
        public override bool Equals(object obj)
        {
            return obj is GroupTypeValue && this.Equals((GroupTypeValue)obj);
        }

        /// <summary>
        /// Serves as a hash function for a particular type.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                return (this.OnPremise.GetHashCode() * 397) ^ (this.Azure.GetHashCode() * 397);
            }
        }

        /// <summary>
        /// Determines whether the specified <see cref="GroupTypeValue"/> is equal to determined one.
        /// </summary>
        /// <param name="x">The one <see cref="GroupTypeValue"/>.</param>
        /// <param name="y">The another <see cref="GroupTypeValue"/>.</param>
        /// <returns>
        /// <c>true</c> if the specified <see cref="GroupTypeValue"/> is equal to
        /// the determined one; otherwise, <c>false</c>.
        /// </returns>
        public static bool operator == (GroupTypeValue x, GroupTypeValue y)
        {
            return x.Equals(y);
        }

        /// <summary>
        /// Determines whether the specified <see cref="GroupTypeValue" /> is not equal to determined one.
        /// </summary>
        /// <param name="x">The one <see cref="GroupTypeValue" />.</param>
        /// <param name="y">The another <see cref="GroupTypeValue" />.</param>
        /// <returns>
        /// <c>true</c> if the specified <see cref="GroupTypeValue" /> is not equal to
        /// the determined one; otherwise, <c>false</c>.
        /// </returns>
        public static bool operator != (GroupTypeValue x, GroupTypeValue y)
        {
            return !x.Equals(y);
        }

        /// <summary>
        /// Gets the properties names that need to load to get group type.
        /// </summary>
        public static string[] GetPropertiesToLoad()
        {
            // These names must match the ones read by the search-result constructor. Otherwise
            // properties missing from a search come back as null.
            return new string[] { "groupType", "adm-AzureGroupType", "adm-AzureSecurityEnabled" };
        }

        private static T? Get<T>(IAdmSearchResult? searchResult, string propertyName) where T : struct
        {
            if (searchResult == null || !searchResult.ContainsProperty(propertyName))
                return null;

            var values = (object[])searchResult.GetPropertyByName(propertyName).Values;
            // A property that is present but has no values is treated the same as a missing one.
            if (((ICollection)values).IsNullOrEmpty())
                return null;

            object? value = values[0];

            // Directory integers arrive as boxed int and are converted to the enum T by their
            // numeric value. Booleans are returned as they are.
            if (value is int intValue)
                return (T) Enum.ToObject(typeof(T), intValue);

            if (value is T castValue)
                return castValue;

            return null;
        }

        private static T? Get<T>(IADs? obj, string propertyName) where T : struct
        {
            if (obj == null)
                return null;

            object? value;
            try
            {
                value = (T)obj.Get(propertyName);
            }
            catch (COMException exception) when (exception.ErrorCode == E_ADS_PROPERTY_NOT_FOUND)
            {
                return null;
            }

            if (value is int intValue)
                return (T) Enum.ToObject(typeof(T), intValue);

            if (value is T castValue)
                return castValue;

            return null;
        }
    }
}
