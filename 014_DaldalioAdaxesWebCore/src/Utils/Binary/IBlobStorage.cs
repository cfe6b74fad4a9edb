/*
 * Two blob stores: AddPublic returns the ID of a public blob, while private blobs use an ID the
 * caller supplies and take an authenticated user on every call, with an optional size-limit check
 * on add.
 */
using Daldalio.Adaxes.Web.Core.AccessControl;

namespace Daldalio.Adaxes.Web.Core.Utils.Binary
{
	public interface IBlobStorage
	{
		string AddPublic(byte[] data);
		byte[] GetPublic(string id);
		void DeletePublic(string id);
		void AddPrivate(string id, byte[] data, bool checkSizeLimit, AuthenticatedUserAccountInfo authUser);
		void ProlongPrivate(string id, AuthenticatedUserAccountInfo authUser);
		bool HasPrivate(string id, AuthenticatedUserAccountInfo authUser);
		byte[] GetPrivate(string id, AuthenticatedUserAccountInfo authUser);
		void DeletePrivate(string id, AuthenticatedUserAccountInfo authUser);
	}
}
