using System;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Interop.Adsi.Search;
using Daldalio.Adaxes.Interop.Adsi.DataTypes;
using Daldalio.Adaxes.Directory.Schema;

namespace Daldalio.Adaxes.Utils.ColumnValues
{
    /// <summary>
    /// This class describes the "Account expired" column.
    /// <seealso cref="VirtualColumn"/>
    /// </summary>
    internal class VirtualColumnAccountExpired : VirtualColumn
    {
        /// <summary>
        /// Returns the title of virtual column.
        /// </summary>
        public override string ColumnTitle
        {
            get
            {
                return LocalizationContext.Current.GetString(InjectableResourceId.AdaxesVirtualColumnAccountExpired);
            }
        }

        /// <summary>
        /// Returns the type of {VirtualColumn}.
        /// </summary>
        public override SyntaxType Syntax
        {
            get
            {
                return SyntaxType.Boolean;
            }
        }

        /// <summary>
        /// Gets the properties to load when fetching the object information.
        /// </summary>
        /// <returns>Array containing the properties to load.</returns>
        public override string[] GetPropertiesToLoad()
        {
            return new string[] { "accountExpires" };
        }

        /// <summary>
        /// Returns a raw value of the virtual column for the specified IAdmSearchResult.
        /// </summary>
        /// <param name="searchResult">The result to get value for.</param>
        /// <returns>Value of the virtual column for the specified IAdmSearchResult.</returns>
        public override object GetRawValue(IAdmSearchResult searchResult, IGetColumnRawValueContext context)
        {
            if (searchResult == null)
            {
                return null;
            }

            string objectType = searchResult.ObjectType;
            StringComparer nameComparer = StringComparer.OrdinalIgnoreCase;
            // Only user and inetOrgPerson objects get a value. All other types give null and are
            // grouped as "Other".
            if (!nameComparer.Equals(objectType, "user") &&
                !nameComparer.Equals(objectType, "inetOrgPerson"))
            {
                return null;
            }

            if (!searchResult.ContainsProperty("accountExpires"))
            {
                return null;
            }

            object[] values = (object[])searchResult.GetPropertyByName("accountExpires").Values;
            if (values == null || values.Length == 0)
            {
                return null;
            }

            object accountExpires = values[0];

            // Only a boxed long is evaluated. A COM large-integer value gives null.
            if (accountExpires is long)
            {
                long date = (long)accountExpires;

                // An account with no expiry, whether "Never" or "unspecified", is reported as not
                // expired rather than null.
                if (AdsLargeInteger.IsNever(date) || AdsLargeInteger.IsUnspecified(date))
                {
                    return false;
                }

                // The check uses local time, so it assumes AdsiConvert.ToDateTime returns a local
                // time.
                return AdsiConvert.ToDateTime(date) < DateTime.Now;
            }

            return null;
        }

        /// <summary>
        /// Gets group for the column value of the specified search result.
        /// </summary>
        /// <param name="value">Value for which to get group.</param>
        /// <param name="objectType">Type of object for which to get group.</param>
        /// <returns>Column value group or null if group is non-determinated.</returns>
        public override ColumnValueGroup? GetGroupForValue(object value, string objectType)
        {
            bool? accountExpired = null;
            // Anything other than a bool, including null, goes to the shared "Other" group with
            // weight 1000.
            if (value is bool)
            {
                accountExpired = (bool)value;
            }
            else
            {
                return new ColumnValueGroup(
                        LocalizationContext.Current.GetString(InjectableResourceId.Other),
                        ColumnValueProcessor.GroupWeightOther);
            }

            // Expired accounts get weight 0, so they sort before the non-expired ones (weight 1).
            if (accountExpired.Value)
            {
                return
                    new ColumnValueGroup(
                        LocalizationContext.Current.GetString(InjectableResourceId.AdaxesVirtualColumnGroupAccountExpiredYes), 0);
            }

            return
                new ColumnValueGroup(
                    LocalizationContext.Current.GetString(InjectableResourceId.AdaxesVirtualColumnGroupAccountExpiredNo), 1);
        }
    }
}
