using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.Directory.Schema;
using System;
using System.Collections.Generic;
using System.Threading;

namespace Daldalio.Adaxes.Web.Infrastructure.Directory.Schema
{
  /// <summary>
  /// Represents cached directory schema.
  /// </summary>
  public class DirectorySchemaCache : ITempItemHolder
  {
    /// <summary>
    /// Lookups and identity checks go by this string; the provider builds it from a service id in
    /// "N" format, so it is 32 hex digits with no braces or dashes.
    /// </summary>
    private readonly string key;
    private readonly TimeSpan idleTimeout;
    /// <summary>
    /// Holds the last touch as a Windows file time in a long so it can be read and written
    /// atomically through Interlocked; a DateTime field could tear on 32-bit platforms. Zero means
    /// never touched.
    /// </summary>
    private long whenTouched;
    private long usnChanged;
    /// <summary>
    /// Both dictionaries ignore case in their keys, so "Name" and "name" hit the same entry.
    /// </summary>
    private Dictionary<string, DirectorySchemaAttributeFriendlyNamesCache> attributeFriendlyNames =
      new Dictionary<string, DirectorySchemaAttributeFriendlyNamesCache>(StringComparer.OrdinalIgnoreCase);
    private Dictionary<string, DirectorySchemaObjectType> objectTypes =
      new Dictionary<string, DirectorySchemaObjectType>(StringComparer.OrdinalIgnoreCase);

    /// <summary>
    /// Initializes a new instance of the DirectorySchemaCache class.
    /// </summary>
    /// <param name="key">
    /// The key.
    /// </param>
    /// <param name="idleTimeout">
    /// The idle timeout.
    /// </param>
    /// <param name="initialUsnChanged">
    /// The initial value of USN Changed of the directory schema.
    /// </param>
    public DirectorySchemaCache(string key, TimeSpan idleTimeout, long initialUsnChanged)
    {
      ExceptionHelper.ThrowIfNullOrEmpty(key, "key");
      this.key = key;
      this.idleTimeout = idleTimeout;
      usnChanged = initialUsnChanged;
      // Touching here keeps a new cache from counting as expired before its first use.
      Touch();
    }

    /// <summary>
    /// Gets a value indicating whether cache is expired.
    /// </summary>
    /// <value>
    /// <see langword="true"/> if cache is expired; otherwise, <see langword="false"/>.
    /// </value>
    public bool IsExpired
    {
      get
      {
        // Expired once the idle time is strictly greater than the timeout; with a 10 minute
        // timeout, a cache touched at 12:00 stays live through 12:10 and expires after that.
        return (DateTime.Now.Subtract(WhenTouched) > idleTimeout);
      }
    }

    /// <summary>
    /// Gets the key.
    /// </summary>
    /// <value>
    /// The key.
    /// </value>
    public string Key
    {
      get
      {
        return key;
      }
    }

    private DateTime WhenTouched
    {
      get
      {
        long value = Interlocked.Read(ref whenTouched);
        // Maps the zero sentinel to MinValue, so an untouched cache always reports as expired.
        if (value == 0) return DateTime.MinValue;
        return DateTime.FromFileTime(value);
      }
      set
      {
        // Local time goes to UTC file time here and back to local time in the getter, so the
        // stored value does not depend on the time zone.
        long newValue = value.ToFileTime();
        Interlocked.Exchange(ref whenTouched, newValue);
      }
    }

    /// <summary>
    /// Gets or sets the value of USN Changed of the directory schema.
    /// </summary>
    /// <value>
    /// The value of USN Changed of the directory schema.
    /// </value>
    public long UsnChanged
    {
      get
      {
        return usnChanged;
      }
      set
      {
        usnChanged = value;
      }
    }

    /// <summary>
    /// Gets the cached object types.
    /// </summary>
    /// <value>
    /// The cached object types.
    /// </value>
    public IDictionary<string, DirectorySchemaObjectType> ObjectTypes
    {
      get
      {
        return objectTypes;
      }
    }

    /// <summary>
    /// Gets the collection of attribute friendly names objects in cache.
    /// </summary>
    /// <value>
    /// The collection of attribute friendly names objects in cache.
    /// </value>
    public IDictionary<string, DirectorySchemaAttributeFriendlyNamesCache> AttributeFriendlyNames
    {
      get
      {
        return attributeFriendlyNames;
      }
    }

    /// <summary>
    /// Marks this instance as touched, so it will not be considered expired within the next
    /// <see cref="idleTimeout"/> period.
    /// </summary>
    public void Touch()
    {
      WhenTouched = DateTime.Now;
    }
  }
}
