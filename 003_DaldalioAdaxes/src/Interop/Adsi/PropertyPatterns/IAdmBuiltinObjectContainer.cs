using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.PropertyPatterns
{
	/// <summary>
	/// This object represent container of all builtin objects.
	/// </summary>
	[ComVisible( true ) ]
	[Guid("390A6D40-BE30-40e1-A5AA-4F4DA4A5A4D0")]
	[InterfaceType( ComInterfaceType.InterfaceIsDual )]
	public interface IAdmBuiltinObjectContainer : IAdmTop
	{
		/// <summary>
		/// Restore all deleted builtin objects.
		/// </summary>
		void RestoreBuiltinObjects();

		/// <summary>
		/// Restore specified deleted builtin objects.
		/// </summary>
		/// <param name="sourcePath">Source path of builtin objects.</param>
		/// <returns>Restored object object.</returns>
		[return: MarshalAs( UnmanagedType.IDispatch )]
		object RestoreBuiltinObject([In] string sourcePath);
	}
}
