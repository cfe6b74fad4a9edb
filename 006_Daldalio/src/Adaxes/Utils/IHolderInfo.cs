/*
 * Exposes a read-write holder ID string.
 */
namespace Daldalio.Adaxes.Utils;

internal interface IHolderInfo
{
	string HolderId { get; set; }
}
