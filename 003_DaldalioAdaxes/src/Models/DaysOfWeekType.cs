/*
 * Bit flags for weekdays, Sunday 1 through Saturday 64; Monday|Friday is 34.
 */
using System;

namespace Daldalio.Adaxes.Models
{
  [Flags]
  public enum DaysOfWeekType
  {
    Sunday = 1,
    Monday = 2,
    Tuesday = 4,
    Wednesday = 8,
    Thursday = 16,
    Friday = 32,
    Saturday = 64
  }
}
