/*
 * Gives read-only access to the service notice board through one property.
 */
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Management;
using Castle.Core;

namespace Daldalio.Adaxes.Management
{
  public interface IAdmServiceNoticeBoardManager
  {
		IAdmServiceNoticeBoard NoticeBoard { get; }
  }
}
