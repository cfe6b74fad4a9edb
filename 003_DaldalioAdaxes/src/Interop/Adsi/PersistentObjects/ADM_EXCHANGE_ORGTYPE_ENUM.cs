/*
 * Flags enum of Exchange organization types. The values are distinct bits, so 1 | 2 = 3 marks both
 * on-premises and online.
 */
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.PersistentObjects
{
  [ComVisible(true)]
  [Flags]
  public enum ADM_EXCHANGE_ORGTYPE_ENUM
  {
    ADM_EXCHANGE_ORGTYPE_NONE = 0,
    ADM_EXCHANGE_ORGTYPE_ONPREMISE = 1,
    ADM_EXCHANGE_ORGTYPE_EXCHANGEONLINE = 2,
    ADM_EXCHANGE_ORGTYPE_EXTERNAL = 4,
  }
}
