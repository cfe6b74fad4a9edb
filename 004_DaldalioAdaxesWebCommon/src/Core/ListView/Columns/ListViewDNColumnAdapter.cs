using System;
using System.Globalization;
using System.Linq;
using System.Text;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Common.Core.ListItems;
using Daldalio.Adaxes.Web.Common.Core.ListView.DataSource;
using Daldalio.Adaxes.Web.Common.Directory;
using Daldalio.Adaxes.Web.Core.ListView;
using Daldalio.Adaxes.Web.Core.ListView.DataSource;

namespace Daldalio.Adaxes.Web.Common.Core.ListView.Columns
{
	/// <summary>
	/// Represents the value that is sent to the client side for a cell of a DN-containing column.
	/// </summary>
	public class DNColumnClientValue
	{
		private DirectoryObjectKey objectKey;
		private string displayName;
		private bool isDeleted;

		/// <summary>
		/// Initializes a new instance of the <see cref="DNColumnClientValue"/> class.
		/// </summary>
		/// <param name="objectKey">The object key.</param>
		/// <param name="displayName">The name string to display.</param>
		/// <param name="isDeleted">Whether the target object is deleted.</param>
		/// <exception cref="ArgumentNullException"><paramref name="objectKey"/> is <c>null</c>.</exception>
		/// <exception cref="ArgumentException"><paramref name="displayName"/> is <c>null</c> or empty string.</exception>
		public DNColumnClientValue(DirectoryObjectKey objectKey, string displayName, bool isDeleted)
		{
			// The client relies on ObjectKey and DisplayName always being present; a missing value
			// is represented by a null DNColumnClientValue instead.
			if (objectKey == null)
			{
				throw new ArgumentNullException("objectKey");
			}

			ExceptionHelper.ThrowIfNullOrEmpty(displayName, "displayName");

			this.objectKey = objectKey;
			this.displayName = displayName;
			this.isDeleted = isDeleted;
		}

		/// <summary>
		/// Gets the object key.
		/// </summary>
		/// <value>The object key.</value>
		/// <remarks>Never null.</remarks>
		public DirectoryObjectKey ObjectKey
		{
			get { return this.objectKey; }
		}
	
		/// <summary>
		/// Gets the display name.
		/// </summary>
		/// <value>The display name.</value>
		public string DisplayName
		{
			get { return this.displayName; }
		}

		/// <summary>
		/// Gets a value indicating whether this instance of link is targetting a deleted object.
		/// </summary>
		/// <value><c>true</c> if this instance of link is targetting deleted object; otherwise, <c>false</c>.</value>
		public bool IsDeleted
		{
			get { return this.isDeleted; }
		}
	}

	/// <summary>
	/// Provides column adapters for DN-containing columns.
	/// </summary>
	public class ListViewDNColumnAdapter : ListViewColumnAdapter
	{
		private IAdsiConvert adsiConvert;
		private bool displayAsPlainText;

		/// <summary>
		/// Initializes a new instance of the <see cref="ListViewDNColumnAdapter"/> class.
		/// </summary>
		/// <param name="columnName">Name of the column.</param>
		/// <param name="displayAsPlainText">
		/// If <c>false</c>, a hyperlink will be generated,
		/// otherwise the cell will display a plain display name string.
		/// </param>
		/// <param name="adsiConvert">The ADSI convert.</param>
		/// <exception cref="System.ArgumentNullException"><paramref name="adsiConvert"/> is <c>null</c>.</exception>
		public ListViewDNColumnAdapter(string columnName, bool displayAsPlainText, IAdsiConvert adsiConvert)
			: base(columnName)
		{
			if (adsiConvert == null)
			{
				throw new ArgumentNullException("adsiConvert");
			}

			this.adsiConvert = adsiConvert;
			this.displayAsPlainText = displayAsPlainText;
		}

		/// <see cref="IListViewColumnAdapter.ColumnType"/>
		public override ListViewColumnType ColumnType
		{
			get
			{
				return ListViewColumnType.DirectoryObject;
			}
		}

		/// <summary>
		/// Determines what pieces of information that are required to run this column adapter need to be fetched
		/// for a <see cref="ListItem"/> object and adds items to the fetch info builder.
		/// </summary>
		/// <param name="fetchInfoBuilder">The data fetch info builder.</param>
		/// <see cref="IListViewColumnAdapter.AddRequiredFetchInfo"/>
		/// <exception cref="System.ArgumentNullException">fetchInfoBuilder</exception>
		public override void AddRequiredFetchInfo(ListViewItemFetchInfoBuilder fetchInfoBuilder)
		{
			if (fetchInfoBuilder == null)
			{
				throw new ArgumentNullException("fetchInfoBuilder");
			}

			fetchInfoBuilder.AddDataField(this.ColumnName);
		}

		/// <summary>
		/// Gets the value that must be sent to the client-side from an item's data field.
		/// </summary>
		/// <param name="item">The parent item.</param>
		/// <param name="itemValues">The item values.</param>
		/// <returns>The object that will be serialized into JSON and sent to the client-side.</returns>
		public override object GetClientDataFieldValue(ListItem item, ListItemValues itemValues)
		{
			DNColumnClientValue value = this.GetClientValue(itemValues);

			if (value == null)
			{
				return null;
			}

			// In plain-text mode only the name string is sent, so the client shows no link for the
			// cell.
			if (this.displayAsPlainText)
			{
				return value.DisplayName;
			}
			else
			{
				return value;
			}
		}

		/// <summary>
		/// Creates the group provider.
		/// </summary>
		/// <param name="mode">The grouping mode.</param>
		/// <returns>The new <see cref="IListViewColumnGroupProvider"/> instance.</returns>
		/// <see cref="IListViewColumnAdapter.CreateGroupProvider"/>
		public override IListViewColumnGroupProvider CreateGroupProvider(string mode)
		{
			return new DNListViewColumnGroupProvider(this);
		}

		/// <summary>
		/// Checks whether a value of the column cell data field matches the filter.
		/// </summary>
		/// <param name="item">The parent item.</param>
		/// <param name="itemValues">The item values.</param>
		/// <param name="filterTerm">The filter term.</param>
		/// <returns><c>true</c> if the value matches, <c>false</c> otherwise.</returns>
		/// <exception cref="ArgumentNullException">
		/// <paramref name="item"/> or <paramref name="itemValues"/> is <c>null</c>.
		/// </exception>
		/// <exception cref="ArgumentException">
		/// <paramref name="filterTerm"/> is <c>null</c> or empty string.
		/// </exception>
		public override bool DoValuesMatchFilter(ListItem item, ListItemValues itemValues, string filterTerm)
		{
			// No argument is checked here. An empty filterTerm throws only when a value exists,
			// because DoesValueMatchFilter checks it only then.
			DNColumnClientValue value = this.GetClientValue(itemValues);

			if (value == null)
			{
				return false;
			}

			return DoesValueMatchFilter(value.DisplayName, filterTerm);
		}

		/// <summary>
		/// Gets the value that will be used for sorting.
		/// </summary>
		/// <param name="item">The parent item.</param>
		/// <param name="itemValues">The item values.</param>
		/// <returns>
		/// The value that will be used for sorting. It must be a value type that implements <see cref="IComparable"/>
		/// or a reference type that implements <see cref="ICloneable"/>.
		/// </returns>
		/// <see cref="IListViewColumnAdapter.GetValueForSort"/>
		public override object GetValueForSort(ListItem item, ListItemValues itemValues)
		{
			DNColumnClientValue value = this.GetClientValue(itemValues);

			if (value == null)
			{
				return null;
			}

			// Sorting uses the display name and not the DN, so rows are ordered the way the user
			// sees them.
			return value.DisplayName;
		}

		/// <summary>
		/// Performs the comparison between two non-<c>null</c> values.
		/// </summary>
		/// <typeparam name="T">The type of values.</typeparam>
		/// <param name="x">The left side value.</param>
		/// <param name="y">The right side value.</param>
		/// <returns>An unsigned number that indicates comparison result.</returns>
		/// <see cref="IListViewColumnAdapter.CompareValues"/>
		public override int CompareValues<T>(T x, T y)
		{
			// This is a culture-aware comparison on the sort values, which are display-name
			// strings or null; the comparer ranks null first.
			return StringComparer.CurrentCulture.Compare(x, y);
		}

		private DNColumnClientValue GetClientValue(ListItemValues itemValues)
		{
			object valueObject = itemValues.GetColumnValue(ColumnName);
			if (valueObject == null)
			{
				return null;
			}

			string valueString;
			// A bound ADSI object is turned into its ADsPath, so it goes through the same path
			// parsing as a string value.
			IADs adsObject = valueObject as IADs;
			if (adsObject != null)
			{
				valueString = adsObject.ADsPath;
			}
			else
			{
				valueString = valueObject as string;
				if (valueString == null)
				{
					return null;
				}
				// A null, non-string or empty value gives no cell value at all.
				if (valueString.Length == 0)
				{
					return null;
				}
			}

			AdsPath objectPath;
			// Only strings with the "Adaxes:" prefix are parsed as paths. Anything else, including
			// a path that fails to parse, is treated as a raw DN.
			if (valueString.StartsWith("Adaxes:", StringComparison.OrdinalIgnoreCase) &&
				AdsPath.TryParse(valueString, out objectPath))
			{
				switch (objectPath.PathType)
				{
					case AdsPathType.ObjectGUID:

						Guid objectGuid = objectPath.Guid;
						// No name lookup is done for a GUID path, so the GUID itself in "D" format
						// is shown as the name. The object is never marked deleted.
						return new DNColumnClientValue(
							new GuidDirectoryObjectKey(objectGuid), objectGuid.ToString("D", CultureInfo.CurrentCulture), false);

					case AdsPathType.ObjectSID:
						Sid sid = objectPath.Sid;
						string text = sid.ToString();
						bool isWellKnown = false;
						// A well-known SID is shown by its friendly name instead of its SID
						// string, and that flag is what gets passed as isDeleted.
						if (WellKnownSecurityPrincipalInfo.IsWellKnown(sid))
						{
							text = WellKnownSecurityPrincipalInfo.GetInfo(sid).DisplayName;
							isWellKnown = true;
						}
						return new DNColumnClientValue(new SidDirectoryObjectKey(sid), text, isWellKnown);

					case AdsPathType.DN:
						return this.CreateFromDN(objectPath.DN);

					default:
						return null;
				}
			}

			return this.CreateFromDN(valueString);
		}

		private DNColumnClientValue CreateFromDN(string dn)
		{
			try
			{
				DN ldapDn = new DN(dn);

				bool isWellKnown;
				// The converter reports whether the DN is well known, and that flag is what gets
				// passed as isDeleted.
				string displayName = this.adsiConvert.ToShortDisplayName(ldapDn, out isWellKnown);

				return new DNColumnClientValue(new DNDirectoryObjectKey(ldapDn), displayName, isWellKnown);
			}
			catch(InvalidDNException)
			{
				return null;
			}
		}

		private class DNListViewColumnGroupProvider : ListViewColumnGroupProvider
		{
			private ListViewDNColumnAdapter adapter;

			public DNListViewColumnGroupProvider(ListViewDNColumnAdapter adapter)
			{
				this.adapter = adapter;
			}

			public override ListViewGroup GetGroup(ListItem item, ListItemValues itemValues)
			{
				DNColumnClientValue value = this.adapter.GetClientValue(itemValues);

				if (value == null)
				{
					// Rows with no resolvable DN go into the "Others" group with weight 1000,
					// while real objects use weight 0.
					return new ListViewGroup(LocalizationContext.Current.GetString(InjectableResourceId.GroupOthers), 1000);
				}

				// The group title uses the full display name from the object key, not the short
				// name shown in the cell.
				return new ListViewGroup(this.adapter.adsiConvert.ToDisplayName(value.ObjectKey), 0);
			}
		}
	}
}
