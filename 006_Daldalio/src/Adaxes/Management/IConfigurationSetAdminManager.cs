/*
 * A directory object that can run scripts and adds or removes administrators by trustee SID bytes.
 */
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Scripting;
using Daldalio.Adaxes.Interop.Adsi;

namespace Daldalio.Adaxes.Management;

internal interface IConfigurationSetAdminManager : IAdmObject, IAdmRunScriptOps
{
	void AddAdministrator(byte[] trusteeSid);

	void RemoveAdministrator(byte[] trusteeSid);
}
