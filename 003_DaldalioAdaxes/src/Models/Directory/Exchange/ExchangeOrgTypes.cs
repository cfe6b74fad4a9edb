/*
 * Flags for Exchange organization kinds; None is 0 and OnPremise|Online equals 3.
 */
using System;

namespace Daldalio.Adaxes.Models.Directory.Exchange
{
  [Flags]
  public enum ExchangeOrgTypes // ADM_EXCHANGEORGTYPES_ENUM
  {
    None = 0,
    OnPremise = 1,
    Online = 2,
    External = 4,
  }
}
