using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi
{
	/// <summary>
	/// Represents the action that creates an object with the properties of its property list.
	/// </summary>
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	[ComVisible(true)]
	[Guid("A7D9A55E-5DAF-4DF0-A2D9-0E77AF7DD8B7")]
	public interface IAdmCreateObjectAction : IAdmSetPropertiesAction
	{
		/// <summary>
		/// The type (object class) of the object to create; null when none is set.
		/// </summary>
		string ObjectType { get; }

		/// <summary>
		/// The container where the object is created.
		/// </summary>
		IAdmObjectReference Location { get; set; }
	}
}
