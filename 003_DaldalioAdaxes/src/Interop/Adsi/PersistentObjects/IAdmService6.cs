using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.PersistentObjects
{
	/// <summary>
	/// Adm service interface
	/// </summary>
	[ComVisible( true ) ]
	[Guid("E8DB4083-00CF-43C5-B5F3-1422694A4E88")]
	[InterfaceType( ComInterfaceType.InterfaceIsDual )]
	public interface IAdmService6 : IAdmService5
	{
		/// <summary>
		/// Gets a value indicating whether this <see cref="T:IAdmService"/> is configured.
		/// </summary>
		/// <value><c>True</c> if configured; otherwise, <c>false</c>.</value>
		bool Configured { get; }
	}
}
