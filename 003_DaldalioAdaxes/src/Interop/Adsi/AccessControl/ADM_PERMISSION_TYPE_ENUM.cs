/*
 * COM-visible enum that marks a permission as allow (0) or deny (1).
 */
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.AccessControl
{
	[ComVisible(true)]
	public enum ADM_PERMISSION_TYPE_ENUM : int
	{
		ADM_PERMISSION_TYPE_ALLOW = 0,
		ADM_PERMISSION_TYPE_DENY = 1
	}
}
