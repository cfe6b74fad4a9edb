/*
 * Mutable holder pairing a captcha image's identifier with its raw image bytes;
 * CaptchaController.Get returns it to the client.
 */
namespace Daldalio.Adaxes.Web.Common.AccessControl.BruteForceProtection
{
    public class CaptchaImage
    {
        #region Fields
        private string imageId;

        private byte[] imageBytes;
        #endregion

        #region Properties
        public string ImageId
        {
            get => imageId;
            set => imageId = value;
        }

        public byte[] ImageBytes
        {
            get => imageBytes;
            set => imageBytes = value;
        }
        #endregion
    }
}
