/*
 * Optional search capability with a Tombstone switch for searching deleted directory objects.
 */
namespace Daldalio.Adaxes.Adsi.Search;

internal interface ITombstoneSearchCapability
{
	bool Tombstone { get; set; }
}
