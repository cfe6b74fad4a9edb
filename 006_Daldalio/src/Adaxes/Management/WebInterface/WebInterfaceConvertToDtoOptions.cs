using System;

namespace Daldalio.Adaxes.Management.WebInterface;

[Flags]
public enum WebInterfaceConvertToDtoOptions
{
	None = 0,

	/// <summary>
	/// When specified, if any managed element is missing, a
	/// ReferenceToUnavailableObjectConfigurationDto object is returned instead
	/// of raising an error.
	/// </summary>
	ReturnReferencesToUnavailableObjects = 1
}
