namespace Daldalio.Adaxes.Web.UI.Common.Controls
{
    /// <summary>
    /// Text box for passwords and secret answers: a password input, so the browser masks what is
    /// typed and the value is not sent back to the client after a postback.
    /// </summary>
    public class SecurePasswordBox : TextBox
    {
        public SecurePasswordBox()
        {
            this.TextMode = System.Web.UI.WebControls.TextBoxMode.Password;
        }
    }
}
