using System;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Interop.Adsi.Cache;

namespace Daldalio.Adaxes.Interop.Adsi
{
	/// <summary>
	/// Represents the action that compares a property of an object with a value.
	/// </summary>
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	[ComVisible(true)]
	public interface IAdmComparePropertyAction : IAdmGetPropertiesAction
	{
		ADSTYPEENUM AdsType { get; set; }

		object Value { get; set; }
	}
}
