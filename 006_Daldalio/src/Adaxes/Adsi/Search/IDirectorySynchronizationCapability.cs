/*
 * Optional search capability holding AdmDirectorySynchronization state as a settable property.
 */
using Daldalio.Adaxes.Adsi;

namespace Daldalio.Adaxes.Adsi.Search;

internal interface IDirectorySynchronizationCapability
{
	AdmDirectorySynchronization DirectorySynchronization { get; set; }
}
