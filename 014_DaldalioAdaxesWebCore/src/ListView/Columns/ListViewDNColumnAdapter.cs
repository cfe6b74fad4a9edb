/*
 * Turns the values of a DN-typed column into DNColumnClientValue objects, each holding an object
 * key, a display name and a flag. Raw values may be IADs objects, DNDirectoryObjectKey instances
 * or path strings. CreateClientValue normalizes all of them, parsing "Adaxes:" paths into GUID,
 * SID or DN keys and reading other strings as DNs. The displayAsPlainText flag, fixed at
 * construction, decides whether cells carry display name strings or object keys, and
 * GetClientValuesType reports the matching type. Filtering and sorting use display names, while
 * grouping uses the object key.
 */
using System;
using System.Globalization;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Models.Directory;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.ColumnValues;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Web.Core.ListItems;
using Daldalio.Adaxes.Web.Core.ListView.DataSource;
using Daldalio.Adaxes.Web.Core.Utils;
using Daldalio.Adaxes.Web.Core.Utils.DI;

namespace Daldalio.Adaxes.Web.Core.ListView.Columns
{
    /// <exclude/>
    [ServiceRegistration]
    public class ListViewDNColumnAdapter : ListViewColumnAdapter
    {
        private readonly IDisplayNameUtils formatUtils;
        /// <summary>
        /// Set by the provider: true for SystemDN and MailboxDatabaseDN schema attributes, false
        /// for other DN columns.
        /// </summary>
        private readonly bool displayAsPlainText;

        public ListViewDNColumnAdapter(
            string columnName, bool displayAsPlainText, IDisplayNameUtils formatUtils, ListViewColumnAdapterContext context)
            : base(columnName, context)
        {
            if (formatUtils == null)
            {
                throw new ArgumentNullException("formatUtils");
            }

            this.formatUtils = formatUtils;
            this.displayAsPlainText = displayAsPlainText;
        }

        #region ListViewColumnAdapter Members

        public override ListViewColumnType ColumnType
        {
            get { return ListViewColumnType.DirectoryObject; }
        }

        public override void AddRequiredFetchInfo(
            ListViewItemFetchInfoBuilder fetchInfoBuilder, AddRequiredFetchInfoPurpose purpose)
        {
            #region Parameters validation

            if (fetchInfoBuilder == null)
            {
                throw new ArgumentNullException("fetchInfoBuilder");
            }

            #endregion Parameters validation

            // The column's own values are always fetched, whatever the purpose.
            fetchInfoBuilder.AddDataField(this.ColumnName);

            // Only this purpose also needs the items themselves.
            if (purpose == AddRequiredFetchInfoPurpose.FetchAllValues)
            {
                fetchInfoBuilder.SetFetchItems();
            }
        }

        protected override object[] GetClientValuesCore(ListItem item, IListItemValues itemValues)
        {
            ExceptionHelper.ThrowIfNull(itemValues, "itemValues");

            return ConvertToClientValues(
                itemValues.GetColumnValues(this.ColumnName),
                v =>
                {
                    // A value that cannot be converted gives null. With plain text on, the cell
                    // gets the display name; otherwise it gets the object key.
                    var clientValue = CreateClientValue(v);

                    if (this.displayAsPlainText)
                    {
                        return clientValue?.DisplayName;
                    }
                    else
                    {
                        return clientValue?.ObjectKey;
                    }
                });
        }

        protected override DirectoryValueType GetClientValuesType()
        {
            // Must stay in line with displayAsPlainText: a string for display names, DN
            // for object references.
            return this.displayAsPlainText ? DirectoryValueType.String : DirectoryValueType.DN;
        }

        public override object[] GetAllClientDataFieldValues(ListItem item, IListItemValues itemValues)
        {
            ExceptionHelper.ThrowIfNull(item, "item");
            ExceptionHelper.ThrowIfNull(itemValues, "itemValues");

            var values = itemValues.GetColumnValues(this.ColumnName);

            // Unlike GetClientValuesCore, this passes whole DNColumnClientValue objects when plain
            // text is off, so the key, the name and the flag all reach the client.
            return this.GetAllClientValues(item, values, this.ConvertToClientValue);
        }

        public override IListViewColumnGroupProvider CreateGroupProvider(string mode)
        {
            // The mode is ignored. Every DN column groups by object key.
            return new DNListViewColumnGroupProvider(this);
        }

        public override bool DoValuesMatchFilter(ListItem item, IListItemValues itemValues, string filterTerm)
        {
            if (itemValues == null)
            {
                throw new ArgumentNullException("itemValues");
            }

            var values = itemValues.GetColumnValues(this.ColumnName);
            // A missing or empty column never matches.
            if (values.IsNullOrEmpty())
            {
                return false;
            }

            // Matching uses the display name, not the raw path. One matching value is enough, and
            // values that fail to convert are skipped.
            foreach (var v in values)
            {
                var clientValue = this.CreateClientValue(v);
                if (clientValue != null && DoesValueMatchFilter(clientValue.DisplayName, filterTerm))
                {
                    return true;
                }
            }

            return false;
        }

        public override object GetValueForSort(ListItem item, IListItemValues itemValues)
        {
            if (itemValues == null)
            {
                throw new ArgumentNullException("itemValues");
            }

            // The sort key is the display name of the single value from GetColumnValue. It is null
            // when that value is missing or cannot be converted.
            object value = itemValues.GetColumnValue(this.ColumnName);
            if (value == null)
            {
                return null;
            }

            return this.CreateClientValue(value)?.DisplayName;
        }

        public override int CompareValues<T>(T x, T y)
        {
            // A culture-aware string comparison, matching the display-name strings that
            // GetValueForSort returns.
            return StringComparer.CurrentCulture.Compare(x, y);
        }

        #endregion ListViewColumnAdapter Members

        /// <summary>
        /// Used for the all-values path. It returns a name string with plain text on, or else the
        /// whole client value.
        /// </summary>
        private object ConvertToClientValue(object value)
        {
            var clientValue = this.CreateClientValue(value);
            return this.displayAsPlainText ? (object)clientValue?.DisplayName : clientValue;
        }

        /// <summary>
        /// Normalizes a raw value to a client value. It returns null for null, empty strings,
        /// unsupported types, invalid DNs and Adaxes path types other than GUID, SID and DN.
        /// </summary>
        private DNColumnClientValue CreateClientValue(object value)
        {
            string path;
            var obj = value as IADs;
            if (obj != null)
            {
                // The ADsPath of an IADs object goes through the same parsing as a string path.
                path = obj.ADsPath;
            }
            else
            {
                var key = value as DNDirectoryObjectKey;
                if (key != null)
                {
                    // A DN key needs no parsing and is used as it is.
                    return CreateFromDNKey(key);
                }

                // Any other type that is not a string gives null.
                path = value as string;
                if (path == null)
                {
                    return null;
                }
                else if (string.IsNullOrEmpty(path))
                {
                    return null;
                }
            }

            AdsPath adsPath;
            // Only a prefixed path that parses is split by type. An "Adaxes:" string that fails to
            // parse falls to the else branch and is read as a DN, which yields null if it is
            // invalid.
            if (path.StartsWith("Adaxes:", StringComparison.OrdinalIgnoreCase)
                && AdsPath.TryParse(path, out adsPath))
            {
                switch (adsPath.PathType)
                {
                case AdsPathType.Guid:
                    var guid = adsPath.Guid;
                    // A GUID path has no name to show, so the GUID's "D" format text becomes the
                    // display name and the flag is false.
                    return new DNColumnClientValue(
                        new GuidDirectoryObjectKey(guid), guid.ToString("D", CultureInfo.CurrentCulture), false);

                case AdsPathType.Sid:
                    var sid = adsPath.Sid;
                    var sidString = sid.ToString();
                    var isWellKnown = false;
                    // Well-known SIDs show their friendly name and set the flag. Other SIDs show
                    // their SID string.
                    if (WellKnownSecurityPrincipalInfo.IsWellKnown(sid))
                    {
                        sidString = WellKnownSecurityPrincipalInfo.GetInfo(sid).DisplayName;
                        isWellKnown = true;
                    }

                    return new DNColumnClientValue(new SidDirectoryObjectKey(sid), sidString, isWellKnown);

                case AdsPathType.DN:
                    return this.CreateFromDN(adsPath.DN);

                default:
                    return null;
                }
            }
            else
            {
                // Paths without the prefix are taken as plain DNs.
                return this.CreateFromDN(path);
            }
        }

        private DNColumnClientValue CreateFromDN(string dn)
        {
            // An invalid DN gives null instead of an exception, so callers treat it like any other
            // value that cannot be converted.
            try
            {
                var dnObject = new DN(dn);
                var isDeleted = dnObject.IsDeletedObject();
                var displayName = this.formatUtils.ToDisplayString(dnObject, false);
                return new DNColumnClientValue(new DNDirectoryObjectKey(dnObject), displayName, isDeleted);
            }
            catch (InvalidDNException)
            {
                return null;
            }
        }

        private DNColumnClientValue CreateFromDNKey(DNDirectoryObjectKey key)
        {
            // Same result as CreateFromDN, but it keeps the given key instance instead of building
            // a new one.
            var dnObject = key.GetDN();
            var isDeleted = dnObject.IsDeletedObject();
            var displayName = this.formatUtils.ToDisplayString(dnObject, false);
            return new DNColumnClientValue(key, displayName, isDeleted);
        }

        /// <exclude/>
        private class DNListViewColumnGroupProvider : ListViewColumnGroupProvider
        {
            /// <summary>
            /// The outer adapter, used for its column name, its conversion and its display name
            /// formatting.
            /// </summary>
            private readonly ListViewDNColumnAdapter adapter;

            public DNListViewColumnGroupProvider(ListViewDNColumnAdapter adapter)
            {
                this.adapter = adapter;
            }

            #region IListViewColumnGroupProvider Members

            /// <summary>
            /// Groups by value count. No value, or a single value that cannot be converted, goes to
            /// Unspecified with weight 1000. Several values go to Multiple with weight 500. One
            /// value gets its own group with weight 0 and a hash of its object key, so equal
            /// objects share a group.
            /// </summary>
            public override ListViewGroup GetGroup(ListItem item, IListItemValues itemValues)
            {
                var values = itemValues.GetColumnValues(this.adapter.ColumnName);
                if (values.IsNullOrEmpty())
                {
                    return new ListViewGroup(
                        LocalizationContext.Current.GetString(InjectableResourceId.Unspecified), 1000);
                }
                else if (values.Length == 1)
                {
                    // A value that converts to null is placed in the same group as empty cells.
                    var clientValue = this.adapter.CreateClientValue(values[0]);
                    if (clientValue == null)
                    {
                        return new ListViewGroup(
                            LocalizationContext.Current.GetString(InjectableResourceId.Unspecified), 1000);
                    }
                    // The group text passes true to ToDisplayString, unlike the false used for
                    // cell values.
                    return new ListViewGroup(
                        this.adapter.formatUtils.ToDisplayString(clientValue.ObjectKey, true),
                        weight: 0, valueHash: clientValue.ObjectKey.GetHashCode());
                }
                else
                {
                    return new ListViewGroup(
                        LocalizationContext.Current.GetString(InjectableResourceId.Multiple), 500);
                }
            }

            #endregion IListViewColumnGroupProvider Members
        }
    }
}
