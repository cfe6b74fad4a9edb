/*
 * Immutable holder of an object ID and a temporary password, both set in the constructor and
 * exposed read-only.
 */
using Daldalio.Adaxes.Interop.Adsi;

namespace Daldalio.Adaxes.Adsi.Microsoft365;

internal class NewM365UserAccountInfo
{
	private readonly string objectId;
	private readonly string tempPassword;

	public NewM365UserAccountInfo(string objectId, string tempPassword)
	{
		this.objectId = objectId;
		this.tempPassword = tempPassword;
	}

	public string ObjectId => objectId;

	public string TempPassword => tempPassword;
}
