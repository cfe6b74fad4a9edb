/*
 * Holds an immutable set of facts about a signed-in user: identity, issue, password-check and
 * expiry times, allowed applications, ADSI authentication options and a public signing key. Each
 * property has a short JSON name for compact System.Text.Json output.
 */
using System;
using System.ComponentModel;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi;
using System.Text.Json.Serialization;

namespace Daldalio.Adaxes.AccessControl.Auth
{
    public class AuthenticationToken
    {
        /// <summary>
        /// Stores every argument as given, with no checks. Both arrays are kept by reference, so
        /// later changes made by the caller show through this object.
        /// </summary>
        public AuthenticationToken(string id, Guid version, Sid userSid, string username,
            DateTime issuedAtUtc, DateTime? passwordVerifiedAtUtc, DateTime expiresAtUtc,
            string[] applications, ADS_AUTHENTICATION_ENUM authOptions, byte[] signingPublicKey)
        {
            Id = id;
            Version = version;
            UserSid = userSid;
            Username = username;
            IssuedAtUtc = issuedAtUtc;
            PasswordVerifiedAtUtc = passwordVerifiedAtUtc;
            ExpiresAtUtc = expiresAtUtc;
            Applications = applications;
            AuthOptions = authOptions;
            SigningPublicKey = signingPublicKey;
        }

        [JsonPropertyName("id")]
        public string Id { get; }

        [JsonPropertyName("ver")]
        public Guid Version { get; }

        [JsonPropertyName("uSid")]
        public Sid UserSid { get; }

        [JsonPropertyName("uName")]
        public string Username { get; }

        [JsonPropertyName("issued")]
        public DateTime IssuedAtUtc { get; }

        /// <summary>
        /// Omitted from JSON when null, so a token without a password check carries no "pwdVer"
        /// field.
        /// </summary>
        [JsonPropertyName("pwdVer")]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public DateTime? PasswordVerifiedAtUtc { get; }

        [JsonPropertyName("exp")]
        public DateTime ExpiresAtUtc { get; }

        [JsonPropertyName("apps")]
        public string[] Applications { get; }

        /// <summary>
        /// Written only when nonzero, so the common case of no extra options adds no "authOps"
        /// field.
        /// </summary>
        [JsonPropertyName("authOps")]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
        [DefaultValue((ADS_AUTHENTICATION_ENUM)0)]
        public ADS_AUTHENTICATION_ENUM AuthOptions { get; }

        /// <summary>
        /// A null key is the default for this reference type, so it is left out of the JSON
        /// entirely.
        /// </summary>
        [JsonPropertyName("signKey")]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
        public byte[] SigningPublicKey { get; }
    }
}
