/*
 * Runs script text of a given type under a principal and password, tagged with a command ID and a
 * context action.
 */
#nullable disable
using System;
using Daldalio.Adaxes.Interop.Adsi;

namespace Daldalio.Adaxes.Adsi.Scripting;

public interface IAdmRunScriptOps
{
	void RunScript(ADM_SCRIPTTYPE_ENUM type, string scriptText, string scriptDescription, string principal, string password, Guid commandId, IAdmAction contextAction);
}
