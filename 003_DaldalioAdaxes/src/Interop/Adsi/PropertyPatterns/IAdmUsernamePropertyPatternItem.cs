using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.PropertyPatterns
{
	/// <summary>
	/// Property pattern item of the username property, with the domains a user can pick for the
	/// logon name.
	/// </summary>
	[ComVisible( true ) ]
	[Guid( "0706FAA7-C8F0-421D-8C17-54BF1D49BE4F" )]
	[InterfaceType( ComInterfaceType.InterfaceIsDual )]
	public interface IAdmUsernamePropertyPatternItem : IAdmPropertyPatternItem
	{
		/// <summary>
		/// The domain selection options, as key-value pairs.
		/// </summary>
		IAdmKeyValuePair[] DomainOptions { get; set; }
	}
}
