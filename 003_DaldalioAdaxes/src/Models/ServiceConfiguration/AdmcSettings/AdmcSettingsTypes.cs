using System;

namespace Daldalio.Adaxes.Models.ServiceConfiguration.AdmcSettings
{
	/// <summary>
	/// Even thought it represents flags, only Visual C++ promises that enums have
	/// flag support out of the box. Clients will still have to use bitwise operators.
	/// </summary>
	[Flags]
	public enum AdmcSettingsTypes
	{
		FormsAndViews = 0x0001,
		Global = 0x0002,
		Operations = 0x0004,
		Search = 0x0008
	}
}
