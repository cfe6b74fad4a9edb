/*
 * Extends the domain policy interface with the domain functional level, the forest's
 * cross-reference container and a check for raising the level. It also finds domain controller
 * NTDS DSA objects by a search parameter and returns the object for a given FSMO role.
 */
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.PersistentObjects
{
	[ComVisible(true)]
	[Guid("747FF30D-67AB-4e09-ACD4-A942FA6F2394")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface IAdmDomain : IADsDomain
	{
		#region Public Properties

		ADM_DOMAIN_FUNCTIONAL_LEVEL_ENUM DomainFunctionalLevel { get; set; }

		IAdmCrossRefContainer ForestCrossRefContainer { get; }

		#endregion

		#region Public Methods

		bool CanRaiseFunctionalLevel (
			[Out] out ADM_DOMAIN_FUNCTIONAL_LEVEL_ENUM maxLevelArg,
			[Out, MarshalAs(UnmanagedType.Struct)] out object notAppropriateDCs);

		IADsCollection FindDomainControllersNtdsDsaObjects(
			ADM_FIND_DC_PARAM_ENUM findParam);

		IAdmTop GetFsmoRoleObject(
			ADM_FSMO_ROLE_ENUM roleArg);
		#endregion
	}
}
