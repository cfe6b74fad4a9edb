/*
 * Implemented by objects that can hand out their own action log.
 */
using Daldalio.Adaxes.Interop.Adsi.Logging;

namespace Daldalio.Adaxes.Logging;

internal interface IActionLogAwareObject
{
	IAdmActionLog GetActionLog();
}
