#nullable disable
namespace Daldalio.Adaxes.CommandPipeline.Actions.DisplayData;

internal enum AccountOptionsValueFormatMode
{
	/// <summary>
	/// Account options are formatted differently for modifying an object and for creating one.
	/// </summary>
	ModifyObject,
	CreateObject,

	/// <summary>
	/// A single account option, described with the "set property" template.
	/// </summary>
	SingleAccountOption = 2
}
