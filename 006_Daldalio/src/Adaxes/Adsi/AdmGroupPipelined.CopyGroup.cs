/*
 * Implements IAdmCopyGroupOps for groups. It hands this group and the destination object to
 * CopyObjectHelper, which chooses the member GUIDs to copy.
 */
namespace Daldalio.Adaxes.Adsi {
  using Daldalio.Adaxes.Interop.Adsi;
  using Daldalio.Adaxes.Adsi.Utils;
  using System.Runtime.InteropServices;
  using System;

  public partial class AdmGroupPipelined : IAdmCopyGroupOps {
    
    #region IAdmCopyGroupOps implementation

    /// <exclude />
    public Guid[] GetGroupMembersToCopy(IAdmTop destinationArg) {
      if (destinationArg == null) {
	// A null destination is rejected before the cast below.
	throw new ArgumentNullException("destinationArg");
      } //  if
      // The destination must also implement IAdmObject; otherwise the cast throws
      // InvalidCastException.
      return
	Daldalio.Adaxes.Adsi.CopyObjectHelper.GetGroupMembersToCopy(this, (IAdmObject)destinationArg);
    } //  GetGroupMembersToCopy()

    #endregion
  }
}
