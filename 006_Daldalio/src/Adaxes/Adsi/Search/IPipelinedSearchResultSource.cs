/*
 * A result source that can also be told extra property names and security descriptor parts to
 * request.
 */
using Daldalio.Adaxes.Interop.Adsi;

namespace Daldalio.Adaxes.Adsi.Search;

internal interface IPipelinedSearchResultSource : ISearchResultSource
{
	void SetAdditionalRequestedInfo(string[] properties, ADS_SECURITY_INFO_ENUM securityDescriptorInfo);
}
