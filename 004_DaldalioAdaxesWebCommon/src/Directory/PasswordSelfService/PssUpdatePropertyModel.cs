namespace Daldalio.Adaxes.Web.Common.Directory.PasswordSelfService
{
    /// <summary>
    /// Represents the password self-service update property model.
    /// </summary>
    public class PssUpdatePropertyModel
    {
        /// <summary>
        /// Either value may be null or empty; the constructor keeps both as given.
        /// </summary>
        private readonly string mobile;
        private readonly string mail;

        /// <summary>
        /// Initializes a new instance of the <see cref="PssUpdatePropertyModel"/> class.
        /// </summary>
        /// <param name="mobile">The user's mobile phone number.</param>
        /// <param name="mail">The user's email address.</param>
        public PssUpdatePropertyModel(string mobile, string mail)
        {
            // No format check is made on the phone number or the address here.
            this.mobile = mobile;
            this.mail = mail;
        }

        /// <summary>
        /// Gets the user's mobile phone number.
        /// </summary>
        public string Mobile
        {
            get
            {
                return mobile;
            }
        }

        /// <summary>
        /// Gets the user's email address.
        /// </summary>
        public string Mail
        {
            get
            {
                return mail;
            }
        }
    }
}
