using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.PropertyPatterns
{
	/// <summary>
	/// Property pattern item information of a service that also reports the hint, the info mode and the custom help text.
	/// </summary>
	[ComVisible( true ) ]
	[InterfaceType( ComInterfaceType.InterfaceIsDual )]
	public interface IAdmPropertyPatternItemInfo2 : IAdmPropertyPatternItemInfo
	{
		/// <summary>
		/// Fails when the object behind the reference does not support this interface.
		/// </summary>
		void PingIAdmPropertyPatternItemInfo2();
	}
}
