using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using System;
using System.Globalization;

namespace Daldalio.Adaxes.Web.Infrastructure.Directory.Schema
{
  /// <summary>
  /// Provides a thread-safe cache of <see cref="DirectorySchemaCache"/> that are regularly
  /// removed from the cache when their <see cref="DirectorySchemaCache.IsExpired"/> value
  /// is <see langword="true"/>.
  /// </summary>
  [ServiceRegistration(typeof(IDirectorySchemaCacheProvider),
    ServiceRegistrationScope.SingleInstance)]
  public class DirectorySchemaCacheProvider : TempItemContainer<DirectorySchemaCache>, IDirectorySchemaCacheProvider
  {
    /// <summary>
    /// Expired caches are swept every 5 minutes against a 10 minute idle timeout, so an idle cache
    /// can stay in memory for up to about 15 minutes.
    /// </summary>
    private static readonly TimeSpan cleanupPeriod = TimeSpan.FromMinutes(5);
    private static readonly TimeSpan idleTimeout = TimeSpan.FromMinutes(10);

    /// <summary>
    /// Initializes a new instance of the DirectorySchemaCacheProvider class.
    /// </summary>
    /// <param name="timerFactory">
    /// The timer factory that creates a <see cref="System.Timers.Timer"/>.
    /// </param>
    public DirectorySchemaCacheProvider(ITimerFactory timerFactory)
      : base(timerFactory, cleanupPeriod)
    {
    }

    /// <summary>
    /// Gets the cache.
    /// </summary>
    /// <param name="adaxesServiceId">
    /// The Adaxes Service object identifier.
    /// </param>
    /// <param name="usnChangedProvider">
    /// The Func&lt;long&gt; that provides the current USN Changed of the directory schema.
    /// The function is invoked only if the cache with a specified key does not exist, i.e.,
    /// <see cref="GetCache(Guid, Func{long})"/> method is called for the first time or the
    /// cache with a specified key has been removed automatically by timeout.
    /// </param>
    /// <returns>
    /// The cache with a specified key.
    /// </returns>
    public DirectorySchemaCache GetCache(Guid adaxesServiceId, Func<long> usnChangedProvider)
    {
      if (usnChangedProvider == null)
        throw new ArgumentNullException("usnChangedProvider");

      string key = ToKey(adaxesServiceId);
      DirectorySchemaCache schema;
      // The fast path leaves the provider uncalled, so the schema is not queried while a cache for
      // this service exists.
      if (!base.TryGet(key, out schema))
      {
        schema = new DirectorySchemaCache(key, idleTimeout, usnChangedProvider());
        // Two threads may both miss and build a cache. GetOrAdd keeps one of them, so callers must
        // use its result and not the instance they built.
        schema = base.GetOrAdd(schema);
      }
      // Touching on every hit as well as on creation is what keeps a cache in use from expiring.
      schema.Touch();
      return schema;
    }

    private static string ToKey(Guid id)
    {
      // Uses the invariant culture and "N" format so the same service id always yields the same
      // key.
      return id.ToString("N", CultureInfo.InvariantCulture);
    }
  }
}
