/*
 * Mutable data carrier for one notice board message sent to clients.
 */
namespace Daldalio.Adaxes.Web.Core.NoticeBoard.Dto;

public class NoticeBoardMessageDto
{
    public string Id { get; set; }

    public string Text { get; set; }

    public NoticeBoardMessageType Type { get; set; }

    public string ExtraData { get; set; }
}
