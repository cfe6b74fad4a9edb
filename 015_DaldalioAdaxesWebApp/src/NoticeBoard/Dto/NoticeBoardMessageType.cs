/*
 * Defines three notice board message levels; Info is zero, so it is the enum's default value.
 */
namespace Daldalio.Adaxes.Web.App.NoticeBoard.Dto
{
	public enum NoticeBoardMessageType
	{
		Info = 0,
		Alert = 1,
		CriticalIssue = 2
	}
}
