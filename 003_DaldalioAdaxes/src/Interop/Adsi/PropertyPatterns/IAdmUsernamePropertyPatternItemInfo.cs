using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.PropertyPatterns
{
	/// <summary>
	/// Represents username pattern item information.
	/// </summary>
	[ComVisible( true ) ]
	[Guid( "7FD31461-EE6A-4235-B06A-C3FB6C2C57D3" )]
	[InterfaceType( ComInterfaceType.InterfaceIsDual )]
	public interface IAdmUsernamePropertyPatternItemInfo :
		IAdmPropertyPatternItemInfo
	{
		/// <summary>
		/// Gets available domain options.
		/// </summary>
		/// <value>Available domain options.</value>
		IAdmKeyValuePair[] DomainOptions { get; }
	}
}
