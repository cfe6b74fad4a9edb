namespace Daldalio.Adaxes.Web.App.NoticeBoard.Dto
{
    /// <summary>
    /// A notice-board message as sent to the client. ExtraData is an uninterpreted string.
    /// </summary>
    public class NoticeBoardMessageDto
    {
        public string Id { get; set; }
        public string Text { get; set; }
        public NoticeBoardMessageType Type { get; set; }
        public string ExtraData { get; set; }
    }
}
