/*
 * Kind of managed domain registration step, numbered 0 Registration through 3 Initialization.
 */
#nullable enable
namespace Daldalio.Adaxes.Directory.Configuration;

internal enum ManagedDomainRegistrationAction
{
    Registration,
    Update,
    Unregistration,
    Initialization
}
