/*
 * Message severity levels; Info is 0 and the default.
 */
namespace Daldalio.Adaxes.Web.Core.NoticeBoard.Dto
{
	public enum NoticeBoardMessageType
	{
		Info,
		Alert,
		CriticalIssue
	}
}
