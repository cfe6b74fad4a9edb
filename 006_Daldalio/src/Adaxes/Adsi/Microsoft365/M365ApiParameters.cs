/*
 * Immutable bundle of tenant credential, national cloud and creation options used to build an API
 * client. The enum is wrapped into M365NationalCloudInfo, which supplies the auth and Graph URLs
 * the token provider uses. Equality compares the credential with Equals, the cloud by its enum
 * value rather than the info object, and options by value, and GetHashCode combines the same
 * three, so instances built from equal inputs act as the same hash key.
 */
using Daldalio.Adaxes.Directory.Connectors.Azure;
using System.Diagnostics.CodeAnalysis;
using Daldalio.Adaxes.Interop.Adsi.Microsoft365;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Adsi.Microsoft365
{
    internal sealed class M365ApiParameters
    {
        /// <param name="credential">MS 365 credential. Requred parameter.</param>
        /// <param name="nationalCloud">ADM_M365NATIONALCLOUD_ENUM value.</param>
        public M365ApiParameters(M365TenantCredential credential, ADM_M365NATIONALCLOUD_ENUM nationalCloud, CreateM365ApiOptions options)
        {
            this.credential = credential;
            this.nationalCloud = new M365NationalCloudInfo(nationalCloud);
            this.options = options;
        }

        public M365TenantCredential Credential
        {
            get { return credential; }
        }

        public M365NationalCloudInfo NationalCloud
        {
            get { return nationalCloud; }
        }

        public CreateM365ApiOptions Options
        {
            get { return options; }
        }

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1")]
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            var other = obj as M365ApiParameters;
            if (other == null)
            {
                return false;
            }

            // The static Equals call handles a null credential on either side.
            return Equals(credential, other.credential) && nationalCloud.NationalCloud == other.nationalCloud.NationalCloud && options == other.options;
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Multiplies by 397 and XORs at each step; unchecked lets the products wrap on
                // overflow instead of throwing.
                return (((credential.GetHashCode() * 397) ^ nationalCloud.NationalCloud.GetHashCode()) * 397) ^ (int)options;
            }
        }

        private readonly M365TenantCredential credential;
        private readonly M365NationalCloudInfo nationalCloud;
        private readonly CreateM365ApiOptions options;
    }
}
