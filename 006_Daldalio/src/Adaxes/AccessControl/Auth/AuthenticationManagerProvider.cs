using Daldalio.Adaxes.Remoting;

namespace Daldalio.Adaxes.AccessControl.Auth;

/// <summary>
/// Provides an instance of the <see cref="AuthenticationManager"/> class that implements the <see cref="IAuthenticationManager"/>interface.
/// </summary>
/// <remarks>
/// <para>This class is designed to publish the <see cref="IAuthenticationManager"/>remote interface.</para>
/// <para>The <see cref="GetInstance"/> method returns the shared <see cref="AuthenticationManager"/> instance to the client.</para>
/// </remarks>
public class AuthenticationManagerProvider : Daldalio.Remoting.MarshalByRefObjectBase, IRemoteObjectProvider<IAuthenticationManager>
{
	/// <summary>
	/// Returns a reference to the shared <see cref="AuthenticationManager"/> instance.
	/// </summary>
	/// <returns>A reference to the shared <see cref="AuthenticationManager"/> instance.</returns>
	public IAuthenticationManager GetInstance()
	{
		// Every client receives the same AuthenticationManager instance, so any state it holds is
		// shared across all remote callers.
		return AuthenticationManager.Instance;
	}

	/// <summary>
	/// Overrides <c>MarshalByRefObject.InitializeLifetimeService()</c>.
	/// </summary>
	/// <returns><c>null</c> object referece. That means our lease will be infinite.</returns>
	public override object InitializeLifetimeService()
	{
		// A null lease keeps the provider alive for the life of the process instead of being
		// collected after the default lease expires.
		return null;
	}
}
