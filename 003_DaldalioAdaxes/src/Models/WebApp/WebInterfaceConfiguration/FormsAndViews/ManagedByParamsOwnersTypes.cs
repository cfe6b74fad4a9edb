/*
 * Owner kind flags; PrimaryAndSecondary is 3, and adding External gives 7.
 */
using System;

namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.FormsAndViews
{
	[Flags]
	public enum ManagedByParamsOwnersTypes // ADM_MANAGEDBYOWNERSTYPES_ENUM
	{
		Primary = 0x0001,
		Secondary = 0x0002,
		PrimaryAndSecondary = Primary | Secondary,
		External = 0x0004,
	}
}
