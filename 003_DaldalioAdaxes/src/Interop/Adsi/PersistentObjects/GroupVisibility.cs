/*
 * Group visibility kinds; Unknown is 0, so default(T) means Unknown.
 */
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.PersistentObjects
{
  [ComVisible(true)]
  public enum GroupVisibility
  {
    Unknown = 0,
    Private = 1,
    Public = 2,
    HiddenMembership = 3,
  }
}
