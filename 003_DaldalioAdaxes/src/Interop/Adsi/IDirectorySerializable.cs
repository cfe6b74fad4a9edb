/*
 * Interface with one method, Serialize, which receives a target IAdmTop object.
 */
namespace Daldalio.Adaxes.Interop.Adsi
{
	public interface IDirectorySerializable
	{
		void Serialize(IAdmTop targetObjectArg);
	}
}
