/*
 * Reads the notice board from the service and copies each item by index into a new DTO array of
 * the same length.
 */
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.NoticeBoard.Dto;

namespace Daldalio.Adaxes.Web.Core.NoticeBoard.Api;

public abstract class NoticeBoardRequestsHandlerBase
{
    private readonly IAdaxesService adaxesService;

    protected NoticeBoardRequestsHandlerBase(IAdaxesService adaxesService)
    {
        this.adaxesService = adaxesService;
    }

    protected NoticeBoardMessageDto[] GetMessages()
    {
        var noticeBoard = this.adaxesService.GetNoticeBoard();
        // The array is sized from Count before the loop, so the loop and the array agree on the
        // number of items.
        var messages = new NoticeBoardMessageDto[noticeBoard.Count];
        for (int i = 0; i < noticeBoard.Count; i++)
        {
            var notice = noticeBoard.GetItem(i);
            messages[i] = new NoticeBoardMessageDto
            {
                Id = notice.Id,
                Text = notice.Text,
                Type = (NoticeBoardMessageType)notice.Type,
                ExtraData = notice.ExtraData,
            };
        }
        return messages;
    }
}
