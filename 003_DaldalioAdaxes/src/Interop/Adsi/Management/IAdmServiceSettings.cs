namespace Daldalio.Adaxes.Interop.Adsi.Management
{
	using System.Runtime.InteropServices;

	/// <summary>
	/// Provides access to the settings of the Adaxes service.
	/// </summary>
	[ComVisible(true)]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	[Guid("ED774769-3468-41F8-8D8E-CE033C991A19")]
	public interface IAdmServiceSettings : IAdmTop
	{
		/// <summary>
		/// Gets the mail settings of the service.
		/// </summary>
		IAdmServiceMailSettings MailSettings { get; }

		/// <summary>
		/// Gets the product information.
		/// </summary>
		IAdmProductInfo ProductInfo { get; }
	}
}
