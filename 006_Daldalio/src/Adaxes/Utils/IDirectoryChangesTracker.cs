/*
 * Tracks directory changes with an up-to-date flag, reload and reset.
 */
namespace Daldalio.Adaxes.Utils;

internal interface IDirectoryChangesTracker
{
	bool IsUpToDate { get; }

	void Reload();

	void Reset();
}
