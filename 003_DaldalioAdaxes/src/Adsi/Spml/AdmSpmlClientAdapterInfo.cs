using System;

using Daldalio.Adaxes.Interop.Adsi.Spml;
using System.Xml.Serialization;
using System.Globalization;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Adsi.Spml
{
    /// <summary>
    /// The client adapter info descriptor
    /// </summary>
    [Serializable]
    [ComVisible(true)]
    [Guid("d0f25bf3-7afc-409a-97f4-b2385ebd64ec")]
    public class AdmSpmlClientAdapterInfo : IAdmSpmlClientAdapterInfo
    {
        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="AdmSpmlClientAdapterInfo"/> class.
        /// </summary>
        public AdmSpmlClientAdapterInfo()
        {
        }

        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="AdmSpmlClientAdapterInfo"/> class.
        /// </summary>
        /// <param name="key">Adapter unique key.</param>
        /// <param name="paramsSerialized">
        /// A string representing an SPML client adapter info
        /// descriptor.
        /// </param>
        public AdmSpmlClientAdapterInfo(string key, string paramsSerialized)
        {
            this.key = key;
            // A null or empty string, or one that is not an integer, leaves AuthenticationCode at
            // 0.
            this.InitParams(paramsSerialized);
        }

        /// <summary>
        /// Gets or sets the adapter unique key.
        /// </summary>
        /// <remarks>
        /// This property corresponds to the <b>Key</b> property
        /// of the SPML Client Adapter Info (<A HREF="#AdmSpmlClientAdapterInfo">AdmSpmlClientAdapterInfo</A>) object.
        /// </remarks>
        public string Key 
        { 
            get
            {
                return key;
            }
            set
            {
                key = value;
            }
        }

        /// <summary>
        /// Gets or sets the code of the authentication type used by the adapter.
        /// </summary>
        /// <remarks>
        /// This property corresponds to the <b>AuthenticationCode</b> property
        /// of the SPML Client Adapter Info (<A HREF="#AdmSpmlClientAdapterInfo">AdmSpmlClientAdapterInfo</A>) object.
        /// </remarks>
        public int AuthenticationCode 
        { 
            get
            {
                return authenticationCode;
            }
            set
            {
                authenticationCode = value;
            }
        }
        
        /// <summary>
        /// Serializes SPML Client Adapter Descriptor parameters to string.
        /// </summary>
        /// <param name="adapterInfo">SPML Client Adapter Info object.</param>
        /// <returns>A string representing SPML Client Adapter Info object as a whole.</returns>
        internal static string SerializeParameters(IAdmSpmlClientAdapterInfo adapterInfo)
        {
            // Only the authentication code is written; the key is not part of the serialized
            // parameters.
            if (adapterInfo == null)
            {
                throw new ArgumentNullException("adapterInfo");
            }

            // Zero stands for no authentication code and serializes to null, so it round-trips
            // through InitParams back to 0.
            if (adapterInfo.AuthenticationCode == 0)
            {
                return null;
            }
            else
            {
                // Invariant culture keeps the text parseable by InitParams whatever the machine
                // locale, for example 12 becomes "12".
                return adapterInfo.AuthenticationCode.ToString(CultureInfo.InvariantCulture);
            }
        }

        private void InitParams(string paramsSerialized)
        {
            if (string.IsNullOrEmpty(paramsSerialized))
            {
                return;
            }

            // TryParse writes 0 to the field on failure, so the assignment below restates that
            // result.
            if (!int.TryParse(paramsSerialized, NumberStyles.Integer, CultureInfo.InvariantCulture, out authenticationCode))
            {
                authenticationCode = 0;
            }
        }

        private string key;
        private int authenticationCode;
    }
}
