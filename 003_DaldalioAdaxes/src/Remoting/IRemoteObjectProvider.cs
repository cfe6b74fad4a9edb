namespace Daldalio.Adaxes.Remoting
{
	/// <summary>
	/// T is only returned, so it is declared covariant.
	/// </summary>
	public interface IRemoteObjectProvider<out T> // unmanaged interface must not have contravariant type parameters
	{
		T GetInstance();
	}
}
