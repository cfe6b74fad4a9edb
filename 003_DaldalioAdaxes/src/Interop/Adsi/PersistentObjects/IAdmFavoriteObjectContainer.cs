/*
 * Represents a named node in the favorites tree that holds child containers and favorite objects,
 * so containers can nest inside one another.
 */
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.PersistentObjects
{
	[ComVisible(true)]
	[Guid("520B2F12-7213-4e8a-921E-07E77947EE9D")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface IAdmFavoriteObjectContainer
	{
		#region Public Properties

		string Name { get; set; }
	
		IAdmFavoriteObjectContainers ChildContainers { get; }

		IAdmFavoriteObjects Objects { get; }
		
		#endregion		
	}
}
