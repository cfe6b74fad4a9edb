using System;
using System.Runtime.Serialization;
using System.Security.Cryptography;

namespace Daldalio.Adaxes.Web.Common
{
  #region PendingOperationManager

  /// <summary>
  /// Manager for the loaded <b>IPendingOperation</b> implementations.
  /// </summary>
  public sealed class PendingOperationManager : CacheItemManager<int, IPendingOperation>
  {
    #region Members

    /// <summary>
    /// One minute: completed operations untouched for this long may be dropped.
    /// </summary>
    private static readonly TimeSpan defaultIdleItemLifetime = new TimeSpan(0, 1, 0);
    /// <summary>
    /// Single shared manager for the whole application domain.
    /// </summary>
    private static readonly PendingOperationManager instance = new PendingOperationManager(defaultIdleItemLifetime);

    /// <summary>
    /// Cryptographic generator so operation ids are hard to guess; it is shared between threads,
    /// hence the lock.
    /// </summary>
    private readonly RandomNumberGenerator random = RandomNumberGenerator.Create();

    #endregion

    #region Constructors

    /// <summary>
    /// Initializes a new instance of the <b>PendingOperationManager</b> class.
    /// </summary>
    /// <param name="idleItemLifetime">
    /// The maximum idle time before an item is deleted from the cache.
    /// </param>
    /// <exception cref="ArgumentOutOfRangeException">
    /// When the value of <paramref name="idleItemLifetime"/> is negative.
    /// </exception>
    internal PendingOperationManager(TimeSpan idleItemLifetime)
      : base(idleItemLifetime, true, Resources.Strings.ErrorNoPendingOperationFound)
    {
    }

    #endregion

    #region Methods

    /// <summary>
    /// Generates a key for the <b>IPendingOperation</b>.
    /// </summary>
    /// <param name="item">
    /// The <b>IPendingOperation</b> for which the key is generated.
    /// </param>
    /// <returns>
    /// The key for the <b>IPendingOperation</b>.
    /// </returns>
    protected override int GenerateKey(IPendingOperation item)
    {
      byte[] buffer = new byte[4];
      // RandomNumberGenerator instances are not documented as thread-safe, so reads are
      // serialized.
      lock (random)
      {
        random.GetBytes(buffer);
      }
      // Masking the sign bit keeps ids in 0..int.MaxValue; e.g. 0xFFFFFFFF (-1) becomes
      // 0x7FFFFFFF.
      int randomNumber = BitConverter.ToInt32(buffer, 0) & int.MaxValue;
      return randomNumber;
    }

    protected override bool CanRemoveIdleItem(IPendingOperation item)
    {
      if (item == null)
      {
        throw new ArgumentNullException("item");
      }

      // Running operations stay in the cache however long they are idle; only completed ones are
      // removed.
      return item.Status.Completed;
    }

    /// <summary>
    /// Gets the instance of the <b>PendingOperationManager</b>.
    /// </summary>
    public static PendingOperationManager Instance
    {
      get
      {
        return instance;
      }
    }

    /// <summary>
    /// Adds the specified operation to the manager.
    /// </summary>
    /// <param name="pendingOperation">The operation to add.</param>
    /// <returns>The key of the added operation.</returns>
    public int AddOperation(IPendingOperation pendingOperation)
    {
      // Returns the random key; callers must keep it to find the operation again.
      return AddItem(pendingOperation);
    }

    /// <summary>
    /// Removes the specified pending operation.
    /// </summary>
    /// <param name="operationId">The pending operation key.</param>
    public void RemoveOperation(int operationId)
    {
      RemoveItem(operationId);
    }

    /// <summary>
    /// Returns the pending operation.
    /// </summary>
    /// <param name="operationId">The pending operation key.</param>
    /// <returns>The pending operation.</returns>
    public IPendingOperation GetOperation(int operationId)
    {
      // Lookup of an unknown or removed id is handled by the base class.
      return GetItem(operationId);
    }

    #endregion
  }

  #endregion

  #region CacheItemNotFoundException

  /// <summary>
  /// Exception that is thrown when an item is not found in 
  /// the cache.
  /// </summary>
  [Serializable]
  public class CacheItemNotFoundException : Exception
  {
    #region Constructors

    /// <summary>
    /// Initializes a new instance of the <b>CacheItemNotFoundException</b> class.
    /// </summary>
    public CacheItemNotFoundException()
      : this(Resources.Strings.ErrorNoPendingOperationFound)
    {
    }

    /// <summary>
    /// Initializes a new instance of the <b>CacheItemNotFoundException</b> class.
    /// </summary>
    public CacheItemNotFoundException(string message)
      : base(message)
    {
    }

    /// <summary>
    /// Initializes a new instance of the <b>CacheItemNotFoundException</b> class.
    /// </summary>
    public CacheItemNotFoundException(string message, Exception innerException)
      : base(message, innerException)
    {
    }

    /// <summary>
    /// Initializes a new instance of the <b>CacheItemNotFoundException</b> class.
    /// </summary>
    protected CacheItemNotFoundException(SerializationInfo info,
      StreamingContext context)
      : base(info, context)
    {
    }

    #endregion
  }

  #endregion
}
