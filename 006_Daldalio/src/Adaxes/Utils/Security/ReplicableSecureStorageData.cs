/*
 * Holds a byte array with the Guid that identifies it. Both are fixed at construction and exposed
 * read-only, and the array reference is shared rather than copied.
 */
using System;

namespace Daldalio.Adaxes.Utils.Security
{
  internal class ReplicableSecureStorageData
  {
    #region Private Fields
    private readonly byte[] value;
    private readonly Guid valueId;
    #endregion

    #region Constructor
    internal ReplicableSecureStorageData(byte[] value, Guid valueId)
    {
      this.value = value;
      this.valueId = valueId;
    }
    #endregion

    #region Properties
    internal byte[] Value
    {
      get { return value; }
    }

    internal Guid ValueId
    {
      get { return valueId; }
    }
    #endregion
  }
}
