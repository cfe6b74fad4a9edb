/*
 * Exposes the forest functional level of the cross-reference container for reading and writing,
 * plus a check on whether the level can be raised.
 */
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.PersistentObjects
{
	[ComVisible(true)]
	[Guid("22F5351F-C096-4098-B614-92CBF010DE06")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface IAdmCrossRefContainer : IAdmTop
	{
		#region Public Properties

		ADM_FOREST_FUNCTIONAL_LEVEL_ENUM ForestFunctionalLevel { get; set; }

		#endregion

		#region Public Methods

		/// <summary>
		/// Returns the verdict as a bool. Through out parameters it also gives a level plus three
		/// VARIANT values, named for domain controllers and domains.
		/// </summary>
		bool CanRaiseForestFunctionalLevel(
			[Out] out ADM_FOREST_FUNCTIONAL_LEVEL_ENUM maxLevelArg,
			[Out, MarshalAs(UnmanagedType.Struct)] out object notAppropriateDCs,
			[Out, MarshalAs(UnmanagedType.Struct)] out object ntMixedModeDomains,
			[Out, MarshalAs(UnmanagedType.Struct)] out object win2003InterimDomains);

		#endregion
	}
}
