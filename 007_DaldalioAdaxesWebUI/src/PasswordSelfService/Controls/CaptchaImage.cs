using System;
using System.Web;
using System.Web.SessionState;
using Daldalio.Adaxes.Web.PasswordSelfService.Controls;
using Daldalio.Adaxes.Web.UI.Common.Controls;

namespace Daldalio.Adaxes.Web.UI.PasswordSelfService.Controls
{
    /// <summary>
    /// Image control that shows the challenge and checks answers against the text the handler
    /// stored in session.
    /// </summary>
    public class CaptchaImage : Image, ICaptchaImage
    {
        #region ICaptchaImage Members

        public bool IsTextValid(string text)
        {
            // This key must match GenerateCaptchaHandler.SessionKey. A missing or empty value
            // means no image has been made for this session or its answer was already checked,
            // so every answer fails.
            string captchaKey = Context.Session["AdaxesCaptchaKey"] as string;
            if (string.IsNullOrEmpty(captchaKey))
                return false;

            // Each stored answer is checked only once; a new image must be fetched afterwards.
            Context.Session.Remove("AdaxesCaptchaKey");

            // The comparison ignores case. A null answer never matches a non-empty key.
            return StringComparer.OrdinalIgnoreCase.Equals(captchaKey, text);
        }

        #endregion

        protected override void OnLoad(System.EventArgs e)
        {
            base.OnLoad(e);

            // Matches the handler's 306 x 70 image, so the image is shown at its natural size.
            this.Width = 306;
            this.Height = 70;
        }
    }
}
