/*
 * Lets search sources share lazily created values in a concurrent dictionary. Keys match by
 * reference, since the key class does not override equality. SetSafe runs the provider without
 * storing anything when the shared data is null.
 */
namespace Daldalio.Adaxes.Adsi.Search;

using System;
using System.Collections.Concurrent;

internal class SearchResultSourceSharedData
{
  public T Set<T>(SearchResultSourceSharedDataKey key, Func<T> valueProvider)
  {
    // Under concurrent first access GetOrAdd may call the provider more than once, but only one
    // value is kept and returned to every caller.
    return (T)this.map.GetOrAdd(key, _ => valueProvider());
  }

  public static T SetSafe<T>(SearchResultSourceSharedData data, SearchResultSourceSharedDataKey key, Func<T> valueProvider)
  {
    if (data is null) {
      return valueProvider();
    }

    return data.Set(key, valueProvider);
  }

  private readonly ConcurrentDictionary<SearchResultSourceSharedDataKey, object> map = new();
}

internal class SearchResultSourceSharedDataKey
{
  public SearchResultSourceSharedDataKey(string displayName)
  {
    this.displayName = displayName;
  }

  public override string ToString()
  {
    return this.displayName;
  }

  private readonly string displayName;
}
