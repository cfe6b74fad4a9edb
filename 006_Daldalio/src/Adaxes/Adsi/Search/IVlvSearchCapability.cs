/*
 * Optional search capability holding virtual list view settings as a settable property.
 */
using Daldalio.Adaxes.Adsi;

namespace Daldalio.Adaxes.Adsi.Search;

internal interface IVlvSearchCapability
{
	AdmDirectoryVirtualListView VirtualListView { get; set; }
}
