using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Daldalio.Adaxes.Directory.ServerInfo;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.ColumnValues;

namespace Daldalio.Adaxes.Web.Common.Core.ListView.Columns
{
	/// <summary>
	/// Default implementation of the column adapter provider.
	/// </summary>
	public class ListViewColumnAdapterProvider : IListViewColumnAdapterProvider
	{
		/// <summary>
		/// List of DN attributes that cannot be translated to a user-friendly name by a server,
		/// thus they shoud be processed separately.
		/// </summary>
		private static readonly HashSet<string> displayAsPlainStringDnAttributes = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
			{
				"homeMDB",
				"msExchArchiveDatabaseLink",
			};

		/// <summary>
		/// Adapters are cached for each column name, ignoring case, so "Mail" and "mail" share one
		/// instance.
		/// </summary>
		private Dictionary<string, IListViewColumnAdapter> createdAdapters =
			new Dictionary<string, IListViewColumnAdapter>(StringComparer.OrdinalIgnoreCase);

		private INtdsServiceSchema schema;
		private Func<ListViewNameColumnAdapter> nameAdapterCreator;
		private Func<string, NtdsSyntax, ListViewDirectoryPropertyColumnAdapter> directoryPropertyAdapterCreator;
		private Func<string, AdaxesVirtualColumn, ListViewAdaxesVirtualColumnAdapter> virtualColumnAdapterCreator;
		private Func<string, bool, ListViewDNColumnAdapter> dnColumnAdapterCreator;

		private List<IListViewColumnAdapterFactory> customColumnsFactories =
			new List<IListViewColumnAdapterFactory>(1);

		/// <summary>
		/// Initializes the new instance of the <see cref="ListViewColumnAdapterProvider"/> class.
		/// </summary>
		/// <param name="schema">The directory schema information.</param>
		/// <param name="nameAdapterCreator">Creator of directory object name column adapters.</param>
		/// <param name="directoryPropertyAdapterCreator">Creator of directory property column adapters.</param>
		/// <param name="virtualColumnAdapterCreator">Creator of Adaxes virtual columns adapters.</param>
		/// <param name="dnColumnAdapterCreator">Creator of directory object DN column adapters.</param>
		/// <exception cref="System.ArgumentNullException">
		/// <paramref name="schema"/> or
		/// <paramref name="nameAdapterCreator"/> or
		/// <paramref name="directoryPropertyAdapterCreator"/> or
		/// <paramref name="virtualColumnAdapterCreator"/> or
		/// <paramref name="dnColumnAdapterCreator"/> is <c>null</c>.
		/// </exception>
		public ListViewColumnAdapterProvider(INtdsServiceSchema schema,
			Func<ListViewNameColumnAdapter> nameAdapterCreator,
			Func<string, NtdsSyntax, ListViewDirectoryPropertyColumnAdapter> directoryPropertyAdapterCreator,
			Func<string, AdaxesVirtualColumn, ListViewAdaxesVirtualColumnAdapter> virtualColumnAdapterCreator,
			Func<string, bool, ListViewDNColumnAdapter> dnColumnAdapterCreator)
		{
			if (schema == null)
			{
				throw new ArgumentNullException("schema");
			}
			if (nameAdapterCreator == null)
			{
				throw new ArgumentNullException("nameAdapterCreator");
			}
			if (directoryPropertyAdapterCreator == null)
			{
				throw new ArgumentNullException("directoryPropertyAdapterCreator");
			}
			if (virtualColumnAdapterCreator == null)
			{
				throw new ArgumentNullException("virtualColumnAdapterCreator");
			}
			if (dnColumnAdapterCreator == null)
			{
				throw new ArgumentNullException("dnColumnAdapterCreator");
			}

			this.schema = schema;
			this.nameAdapterCreator = nameAdapterCreator;
			this.directoryPropertyAdapterCreator = directoryPropertyAdapterCreator;
			this.virtualColumnAdapterCreator = virtualColumnAdapterCreator;
			this.dnColumnAdapterCreator = dnColumnAdapterCreator;
		}

		/// <summary>
		/// Registers the custom column factory.
		/// </summary>
		/// <param name="factory">The column adapter factory.</param>
		/// <remarks>
		/// The newly registered factory's <see cref="IListViewColumnAdapterFactory.Create"/> method takes priority over the built-in mechanism
		/// so custom columns could override built-in columns (names,directory properties).
		/// </remarks>
		/// <exception cref="ArgumentNullException"><paramref name="factory"/> is <c>null</c>.</exception>
		public void RegisterCustomColumnFactory(IListViewColumnAdapterFactory factory)
		{
			if (factory == null)
			{
				throw new ArgumentNullException("factory");
			}
			// The factory list is locked because registration and adapter creation can happen on
			// different threads.
			lock (this.customColumnsFactories)
			{
				this.customColumnsFactories.Add(factory);
			}
		}

		/// <summary>
		/// Gets the object to process data of the column with the specified name.
		/// </summary>
		/// <param name="columnName">Name of the column.</param>
		/// <returns>The <see cref="IListViewColumnAdapter"/> object for the specified column.</returns>
		/// <exception cref="ArgumentException"><paramref name="columnName"/> is <c>null</c> or empty string.</exception>
		public IListViewColumnAdapter GetAdapter(string columnName)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(columnName, "columnName");

			IListViewColumnAdapter result;
			// The adapter is created outside the lock so that slow schema or factory calls do not
			// block other lookups.
			lock (this.createdAdapters)
			{
				if (this.createdAdapters.TryGetValue(columnName, out result))
				{
					return result;
				}
			}

			result = this.CreateAdapter(columnName);
			lock (this.createdAdapters)
			{
				// If another thread cached an adapter for this name first, that one is kept, so
				// all callers get the same instance.
				if (!this.createdAdapters.ContainsKey(columnName))
				{
					this.createdAdapters.Add(columnName, result);
				}
				else
				{
					result = this.createdAdapters[columnName];
				}
			}

			return result;
		}

		private IListViewColumnAdapter CreateAdapter(string columnName)
		{
			// Adapters are chosen in this order: name, then virtual columns, then custom
			// factories, then schema attributes. A custom factory therefore cannot override "name"
			// or a virtual column.
			if (StringComparer.OrdinalIgnoreCase.Equals(columnName, "name"))
			{
				return this.nameAdapterCreator();
			}

			AdaxesVirtualColumn virtualColumn = AdaxesVirtualColumns.Instance.GetColumn(columnName);
			if (virtualColumn != null)
			{
				if (virtualColumn.AdsType == Interop.Adsi.Cache.ADSTYPEENUM.ADSTYPE_DN_STRING)
				{
					return this.dnColumnAdapterCreator(columnName, false);
				}
				else
				{
					return this.virtualColumnAdapterCreator(columnName, virtualColumn);
				}
			}
			lock (this.customColumnsFactories)
			{
				// Factories are asked in the order they were registered, and the first non-null
				// adapter wins.
				foreach (IListViewColumnAdapterFactory factory in this.customColumnsFactories)
				{
					IListViewColumnAdapter adapter = factory.Create(columnName);
					if (adapter != null)
					{
						return adapter;
					}
				}
			}

			ReadOnlyCollection<NtdsAttributeType> candidates = this.schema.GetAttributeTypesByName(columnName);
			// An attribute that is not in the schema gets the Undefined syntax, and its column
			// type becomes Unknown.
			if (candidates.Count == 0)
			{
				// we don't handle attributes that are not in the schema
				return this.directoryPropertyAdapterCreator(columnName, NtdsSyntax.Undefined);
			}

			// If more than one attribute type shares the name, the syntax of the first one is
			// used.
			NtdsSyntax propertySyntax = candidates[0].NtdsAttributeSyntax.NtdsSyntax;
			if (propertySyntax == NtdsSyntax.String_DN)
			{
				// distinguishedName is kept as a plain property so that it shows the DN text
				// itself rather than a link to the same object.
				if (StringComparer.OrdinalIgnoreCase.Equals(columnName, "distinguishedName"))
				{
					return this.directoryPropertyAdapterCreator(columnName, propertySyntax);
				}
				// These attributes keep a DN but show it as plain text with no hyperlink.
				bool displayAsPlainString = displayAsPlainStringDnAttributes.Contains(columnName);

				return this.dnColumnAdapterCreator(columnName, displayAsPlainString);
			}

			return this.directoryPropertyAdapterCreator(columnName, propertySyntax);
		}
	}
}
