/*
 * Holds SMS sending settings, including a gateway settings object, and moves them to and from the
 * given directory object through Load and Save.
 */
namespace Daldalio.Adaxes.Interop.Adsi.Management
{
	using System.Runtime.InteropServices;

	[ComVisible(true),
		InterfaceType(ComInterfaceType.InterfaceIsDual),
		Guid("0C51CF23-76BD-4903-A7A6-ABA35B0B1151")]
	public interface IAdmSendSmsSettings
	{
		bool Enabled { get; set; }
		
		string MobileNumberProperty { get; set; }
		
		int MessageMaxLength { get; set; }
		
		IAdmSendSmsGatewaySettings GatewaySettings { get; set; }
		
		void Load(IAdmTop admObjArg);
		
		void Save(IAdmTop admObjArg);
	}
}
