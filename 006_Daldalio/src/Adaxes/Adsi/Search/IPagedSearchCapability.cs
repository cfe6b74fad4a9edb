/*
 * Optional search capability holding paging info as a settable AdmSearchPagingInfo.
 */
namespace Daldalio.Adaxes.Adsi.Search;

internal interface IPagedSearchCapability
{
	AdmSearchPagingInfo PagingInfo { get; set; }
}
