namespace Daldalio.Adaxes.Utils;

/// <summary>
/// Represents a scope of memory protection for the
/// <see cref="System.Security.Cryptography.ProtectedData"/>'s methods.
/// </summary>
internal enum MemoryProtectionScope
{
	SameProcess,
	CrossProcess,
	SameLogon
}
