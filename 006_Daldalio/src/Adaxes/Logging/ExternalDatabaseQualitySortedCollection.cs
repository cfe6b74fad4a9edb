/*
 * Holds external databases in same-site-first order and picks the first one that accepts writes.
 * The constructor sorts the caller's array in place, then wraps that same array as read-only.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Daldalio.Adaxes.Resources;

namespace Daldalio.Adaxes.Logging;

internal class ExternalDatabaseQualitySortedCollection : ReadOnlyCollection<ExternalDatabase>
{
	private readonly IExternalDBProvider externalDBProvider;

	public ExternalDatabaseQualitySortedCollection(ExternalDatabase[] items, IExternalDBProvider externalDBProvider)
		: base(SortItemsByQuality(items))
	{
		if (externalDBProvider == null)
		{
			throw new ArgumentNullException("externalDBProvider");
		}
		this.externalDBProvider = externalDBProvider;
	}

	/// <summary>
	/// Tries the databases in sorted order and returns the first provider that passes
	/// CanWriteToDatabase. If every database fails, the first failure is rethrown; an empty
	/// collection throws InvalidOperationException instead.
	/// </summary>
	public IExternalDBAccessProvider GetNearestAvailableDatabaseProvider()
	{
		Exception firstException = null;
		int i;
		for (i = 0; i < base.Items.Count; i++)
		{
			ExternalDatabase database = base.Items[i];
			try
			{
				IExternalDBAccessProvider externalDBAccessProvider = externalDBProvider.GetDBAccessProvider(database);
				externalDBAccessProvider.CanWriteToDatabase();
				return externalDBAccessProvider;
			}
			catch (Exception exception)
			{
				if (firstException == null)
				{
					firstException = exception;
				}
			}
		}
		if (firstException != null)
		{
			throw firstException;
		}
		throw new InvalidOperationException(LoggingStrings.ErrorFoundNearestDBCollectionEmpty);
	}

	/// <summary>
	/// The check ignores order: it returns true when the counts match and each item here is found
	/// in the other list by its Equals.
	/// </summary>
	public bool IsEquivalent(IList<ExternalDatabase> otherDatabases)
	{
		if (otherDatabases == null)
		{
			throw new ArgumentNullException("otherDatabases");
		}
		if (base.Count != otherDatabases.Count)
		{
			return false;
		}
		for (int i = 0; i < base.Count; i++)
		{
			if (!otherDatabases.Contains(base[i]))
			{
				return false;
			}
		}
		return true;
	}

	private static IList<ExternalDatabase> SortItemsByQuality(ExternalDatabase[] items)
	{
		if (items == null)
		{
			throw new ArgumentNullException("items");
		}
		// Array.Sort is not stable, so databases within the same site group can end up in any
		// relative order.
		Array.Sort(items, ExternalDatabaseComparer.Instance);
		return items;
	}
}
