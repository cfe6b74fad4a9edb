/*
 * Defines flag enums for directory instance-type bits, each a distinct power of two, and password
 * synchronization options with None at zero.
 */
namespace Daldalio.Adaxes.Adsi
{
	[System.Flags]
	enum InstanceTypes
	{
		HeadNamingContext = 0x1,
		ReplicaNotInstantiated = 0x2,
		Writable = 0x4,
		NamingContextAbooveIsHeld = 0x8,
		NamingContextIsBeingConstructed = 0x10,
		NamingContextIsBeingRemoved = 0x20
	}

    [System.Flags]
    enum SynchronizePasswordOptions
    {
        None = 0,
        MustChangePwdAtNextLogon = 1 << 0
    }
}
