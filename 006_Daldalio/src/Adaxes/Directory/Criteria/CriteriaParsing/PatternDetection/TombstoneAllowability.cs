/*
 * Whether a detected pattern applies everywhere or not to tombstone objects.
 */
namespace Daldalio.Adaxes.Directory.Criteria.CriteriaParsing.PatternDetection;

internal enum TombstoneAllowability
{
	Everywhere,
	NotForTombstone
}
