/*
 * Bit flags for formatting property values; flags can be combined with bitwise OR.
 */
using System;

namespace Daldalio.Adaxes.Utils {
  [Flags] public enum FormatPropertyValueOptions {
    
    FormatDNValueAsFullObjectName = 0x00000001

  }

}
