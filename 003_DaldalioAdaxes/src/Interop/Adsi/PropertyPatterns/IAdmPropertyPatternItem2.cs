using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.PropertyPatterns
{
	/// <summary>
	/// Property pattern item of a service that also reports whether the default value is generated during creating.
	/// </summary>
	[ComVisible( true ) ]
	[InterfaceType( ComInterfaceType.InterfaceIsDual )]
	public interface IAdmPropertyPatternItem2 : IAdmPropertyPatternItem
	{
		/// <summary>
		/// Fails when the object behind the reference does not support this interface.
		/// </summary>
		void Ping();
	}
}
