using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.AccessControl.Auth
{
    /// <summary>Contains OAuth settings.</summary>
    [System.Serializable]
    public class OAuthParams
    {
        #region Public properties

        /// <summary>Gets client application id</summary>
        public string ClientAppId { get; }

        /// <summary>Gets OAuth authority URL</summary>
        public string AuthorityUrl { get; }

        #endregion

        #region Constructors

        /// <summary>Initializes a new instance of the <see cref="OAuthParams"/> class.</summary>
        /// <param name="clientAppId">Client application id.</param>
        /// <param name="authorityUrl">OAuth authority URL.</param>
        public OAuthParams(string clientAppId, string authorityUrl)
        {
            // Both values are required. The authority URL is not checked for a valid URL format.
            ExceptionHelper.ThrowIfNullOrEmpty(clientAppId, nameof(clientAppId));
            ExceptionHelper.ThrowIfNullOrEmpty(authorityUrl, nameof(authorityUrl));

            ClientAppId = clientAppId;
            AuthorityUrl = authorityUrl;
        }

        #endregion
    }
}
