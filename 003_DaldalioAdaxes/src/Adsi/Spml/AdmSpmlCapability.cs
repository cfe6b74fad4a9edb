using System;

using Daldalio.Adaxes.Interop.Adsi.Spml;
using Daldalio.Spml2Library.Messages.Core;

namespace Daldalio.Adaxes.Adsi.Spml
{
    /// <summary>
    /// Provides information about a single SPML capability.
    /// </summary>
    [Serializable]
    internal class AdmSpmlCapability : IAdmSpmlCapability
    {
        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="AdmSpmlCapability"/> class.
        /// </summary>
        /// <param name="capability">Provider capability.</param>
        /// <exception cref="ArgumentNullException">
        /// <para><I>capability</I> is null reference.</para>
        /// </exception>
        public AdmSpmlCapability(Capability capability)
        {
            if (capability == null)
            {
                throw new ArgumentNullException("capability");
            }

            // NamespaceUri is read without a null check, so a capability with no namespace URI
            // fails here rather than at the Uri getter.
            this.uri = capability.NamespaceUri.ToString();
            // The code is converted once at construction, so the stored value never depends on the
            // library enum after this point.
            this.code = ConvertCapabilityCode(capability.CapabilityCode);
        }

        /// <summary>
        /// Gets the capability URI.
        /// </summary>
        /// <remarks>
        /// This read-only property corresponds to the <b>Uri</b> property
        /// of the SPML Provider Capability (<A HREF="#AdmSpmlCapability">AdmSpmlCapability</A>) object.
        /// </remarks>
        public string Uri
        {
            get
            {
                return this.uri;
            }
        }

        /// <summary>
        /// Gets capability code.
        /// </summary>
        /// <remarks>
        /// This read-only property corresponds to the <b>Code</b> property
        /// of the SPML Provider Capability (<A HREF="#AdmSpmlCapability">AdmSpmlCapability</A>) object.
        /// </remarks>
        public ADM_SPMLCAPABILITYCODE_ENUM Code
        {
            get
            {
                return this.code;
            }
        }

        /// <summary>
        /// Maps the library capability code to the COM enum exposed to callers; the result is
        /// always a defined COM value.
        /// </summary>
        private static ADM_SPMLCAPABILITYCODE_ENUM ConvertCapabilityCode(CapabilityCode capabilityCode)
        {
            switch (capabilityCode)
            {
                case CapabilityCode.Async:
                    return ADM_SPMLCAPABILITYCODE_ENUM.ADM_FETCHSPMLPROVIDERDATASTATE_ASYNC;
                case CapabilityCode.Batch:
                    return ADM_SPMLCAPABILITYCODE_ENUM.ADM_FETCHSPMLPROVIDERDATASTATE_BATCH;
                case CapabilityCode.Bulk:
                    return ADM_SPMLCAPABILITYCODE_ENUM.ADM_FETCHSPMLPROVIDERDATASTATE_BULK;
                case CapabilityCode.Password:
                    return ADM_SPMLCAPABILITYCODE_ENUM.ADM_FETCHSPMLPROVIDERDATASTATE_PASSWORD;
                case CapabilityCode.Reference:
                    return ADM_SPMLCAPABILITYCODE_ENUM.ADM_FETCHSPMLPROVIDERDATASTATE_REFERENCE;
                case CapabilityCode.Search:
                    return ADM_SPMLCAPABILITYCODE_ENUM.ADM_FETCHSPMLPROVIDERDATASTATE_SEARCH;
                case CapabilityCode.Suspend:
                    return ADM_SPMLCAPABILITYCODE_ENUM.ADM_FETCHSPMLPROVIDERDATASTATE_SUSPEND;
                case CapabilityCode.Update:
                    return ADM_SPMLCAPABILITYCODE_ENUM.ADM_FETCHSPMLPROVIDERDATASTATE_UPDATE;
                // CustomFetch and any code with no explicit case both map to the custom value, so
                // callers cannot tell a custom capability from an unrecognised one.
                case CapabilityCode.Custom:
                    return ADM_SPMLCAPABILITYCODE_ENUM.ADM_FETCHSPMLPROVIDERDATASTATE_CUSTOM;
                default:
                    return ADM_SPMLCAPABILITYCODE_ENUM.ADM_FETCHSPMLPROVIDERDATASTATE_CUSTOM;
            }
        }

        /// <summary>
        /// Both fields are set only in the constructor, which keeps the object read-only for COM
        /// callers.
        /// </summary>
        private string uri;
        private ADM_SPMLCAPABILITYCODE_ENUM code;
    }
}
