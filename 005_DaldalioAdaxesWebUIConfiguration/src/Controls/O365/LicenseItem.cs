/*
 * A license entry with id, text and checked flag, shown as text, else id, else empty.
 */
namespace Daldalio.Adaxes.Web.UI.Configuration.Controls.O365 {
    internal class LicenseItem {
        internal string Id { get; set;}
        internal string Text { get; set;}
        internal bool IsChecked { get; set;}

        public override string ToString() {
            return this.Text ?? this.Id ?? "";
        }
    }
}
