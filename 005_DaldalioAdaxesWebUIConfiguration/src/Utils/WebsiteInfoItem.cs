/*
 * Plain mutable holder pairing a numeric id with its text.
 */
namespace Daldalio.Adaxes.Web.UI.Configuration.Utils
{
	internal class WebsiteInfoItem
	{
		public long Id { get; set; }
        public string Text { get; set; }
	}
}
