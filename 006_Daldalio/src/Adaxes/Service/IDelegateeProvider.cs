/*
 * Returns the delegatee, typed only as object.
 */
namespace Daldalio.Adaxes.Service;

internal interface IDelegateeProvider
{
	object GetDelegatee();
}
