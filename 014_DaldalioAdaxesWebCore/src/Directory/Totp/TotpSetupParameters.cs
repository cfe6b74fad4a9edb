namespace Daldalio.Adaxes.Web.Core.Directory.Totp
{
    /// <summary>
    /// Contains parameters for the proper barcode generation
    /// </summary>
    public class TotpSetupParameters
    {
        /// <summary>
        /// Carries what the client needs to render the authenticator barcode and set up an account
        /// by hand.
        /// </summary>
        private readonly string barcodeUrl;
        private readonly string username;
        private readonly string secretKey;

        /// <summary>
        /// Initializes a new instance of the <see cref="TotpSetupParameters"/> class.
        /// </summary>
        /// <param name="barcodeUrl">The barcode url.</param>
        /// <param name="username">The username.</param>
        /// <param name="secretKey">The secret key.</param>
        public TotpSetupParameters(string barcodeUrl, string username, string secretKey)
        {
            // Values are stored as given, with no null checks, so any of them may be null.
            this.barcodeUrl = barcodeUrl;
            this.username = username;
            this.secretKey = secretKey;
        }

        /// <summary>
        /// Gets the barcode URL.
        /// </summary>
        /// <value>
        /// The barcode URL.
        /// </value>
        public string BarcodeUrl
        {
            get
            {
                return this.barcodeUrl;
            }
        }

        /// <summary>
        /// Gets the username.
        /// </summary>
        public string Username
        {
            get
            {
                return this.username;
            }
        }

        /// <summary>
        /// Gets the secret key.
        /// </summary>
        public string SecretKey
        {
            get
            {
                // The secret key is exposed as plain text because the client needs it for manual
                // entry in an authenticator app.
                return this.secretKey;
            }
        }
    }
}
