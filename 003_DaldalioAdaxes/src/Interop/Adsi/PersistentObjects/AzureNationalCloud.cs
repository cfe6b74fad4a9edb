/*
 * Azure national cloud choice; the implicit values run from 0 (Default) to 4 (China).
 */
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.PersistentObjects
{
  [ComVisible(true)]
  public enum AzureNationalCloud
  {
    Default,
    Germany,
    USGovernmentGccHigh,
    USGovernmentDod,
    China
  }
}
