// A stand-in for ComponentArt.Web.UI.Calendar (ComponentArt's Web.UI suite, which no registry serves),
// written for this project. As a picker (ControlType Picker) it renders a date field (input type=date)
// and reads the posted date back into SelectedDate; as a calendar it renders a hidden block that the
// page's script may show. Style and image settings are kept but not drawn.
using System;
using System.Collections.Specialized;
using System.Globalization;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace ComponentArt.Web.UI
{
    public class Calendar : WebControl, IPostBackDataHandler
    {
        /// <summary>
        /// PickerFormat is ignored, so the field always carries yyyy-MM-dd. ComponentArt's picker
        /// instead shows the date in the chosen PickerFormat.
        /// </summary>
        private const string dateFormat = "yyyy-MM-dd";

        public Calendar() : base(HtmlTextWriterTag.Div)
        {
            SelectedDate = DateTime.Today;
        }

        public CalendarControlType ControlType { get; set; }
        public DateTimeFormatType PickerFormat { get; set; }
        public CalendarPopUpType PopUp { get; set; }
        public SlideType SwapSlide { get; set; }
        public string PopUpExpandControlId { get; set; }
        public DateTime SelectedDate
        {
            get { return (DateTime)ViewState["SelectedDate"]; }
            set { ViewState["SelectedDate"] = value; }
        }

        public bool AllowMonthSelection { get; set; }
        public bool AllowMultipleSelection { get; set; }
        public bool AllowWeekSelection { get; set; }
        public DayNameFormat DayNameFormat { get; set; }
        public string CalendarCssClass { get; set; }
        public string MonthCssClass { get; set; }
        public string TitleCssClass { get; set; }
        public string DayHeaderCssClass { get; set; }
        public string DayHoverCssClass { get; set; }
        public string DayCssClass { get; set; }
        public string NextPrevCssClass { get; set; }
        public string OtherMonthDayCssClass { get; set; }
        public string SelectedDayCssClass { get; set; }
        public string SelectMonthCssClass { get; set; }
        public string PickerCssClass { get; set; }
        public string ImagesBaseUrl { get; set; }
        public string NextImageUrl { get; set; }
        public string PrevImageUrl { get; set; }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            if (ControlType == CalendarControlType.Picker && Page != null)
            {
                Page.RegisterRequiresPostBack(this);
            }
        }

        public override void RenderBeginTag(HtmlTextWriter writer)
        {
        }

        public override void RenderEndTag(HtmlTextWriter writer)
        {
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            if (ControlType == CalendarControlType.Picker)
            {
                writer.AddAttribute(HtmlTextWriterAttribute.Id, ClientID);
                writer.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID);
                writer.AddAttribute(HtmlTextWriterAttribute.Type, "date");
                writer.AddAttribute(HtmlTextWriterAttribute.Value, SelectedDate.ToString(dateFormat, CultureInfo.InvariantCulture));
                if (!string.IsNullOrEmpty(PickerCssClass))
                {
                    writer.AddAttribute(HtmlTextWriterAttribute.Class, PickerCssClass);
                }
                if (!Width.IsEmpty)
                {
                    writer.AddStyleAttribute(HtmlTextWriterStyle.Width, Width.ToString(CultureInfo.InvariantCulture));
                }
                if (!IsEnabled)
                {
                    writer.AddAttribute(HtmlTextWriterAttribute.Disabled, "disabled");
                }
                writer.RenderBeginTag(HtmlTextWriterTag.Input);
                writer.RenderEndTag();
            }
            else
            {
                writer.AddAttribute(HtmlTextWriterAttribute.Id, ClientID);
                if (!string.IsNullOrEmpty(CalendarCssClass))
                {
                    writer.AddAttribute(HtmlTextWriterAttribute.Class, CalendarCssClass);
                }
                if (PopUp == CalendarPopUpType.Manual)
                {
                    writer.AddStyleAttribute(HtmlTextWriterStyle.Display, "none");
                }
                writer.RenderBeginTag(HtmlTextWriterTag.Div);
                writer.RenderEndTag();
            }
        }

        public bool LoadPostData(string postDataKey, NameValueCollection postCollection)
        {
            DateTime date;
            string posted = postCollection[postDataKey];
            if (posted != null && DateTime.TryParseExact(posted, dateFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out date) && date != SelectedDate)
            {
                SelectedDate = date;
                return true;
            }
            return false;
        }

        public void RaisePostDataChangedEvent()
        {
        }
    }
}
