/*
 * Publishes typed service notices with ID and extra data, and deletes them by ID.
 */
using Daldalio.Adaxes.Interop.Adsi;

namespace Daldalio.Adaxes.Management;

internal interface IServiceNoticeBoardPublisher
{
	void PublishNotice(string textArg, ADM_SERVICENOTICETYPE_ENUM typeArg, string idArg, string extraDataArg);
	void DeleteNotice(object noticeIdArg);
}
