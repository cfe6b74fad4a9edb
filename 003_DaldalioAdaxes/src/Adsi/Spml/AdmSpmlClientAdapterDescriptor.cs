using System;
using System.Collections.ObjectModel;

using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Interop.Adsi.Spml;
using Daldalio.Adaxes.Utils;
using Daldalio.Spml2Library.Messages.Core;

namespace Daldalio.Adaxes.Adsi.Spml
{
    /// <summary>
    /// Provides information about an SPML provider (adapter)
    /// available for connection.
    /// </summary>
    [Serializable]
    internal class AdmSpmlClientAdapterDescriptor : IAdmSpmlClientAdapterDescriptor
    {
        #region IAdmSpmlClientAdapterDescriptor Members

        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="AdmSpmlClientAdapterDescriptor"/> class.
        /// </summary>
        /// <param name="key">
        /// Adapter unique key.
        /// </param>
        /// <param name="name">
        /// Adapter friendly name.
        /// </param>
        /// <param name="supportedAuthenticationTypes">
        /// Collection of authentication types that this SPML provider (adapter)
        /// supports.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// <para><I>key</I> is null reference.</para>
        /// </exception>
        /// <exception cref="ArgumentNullException">
        /// <para><I>supportedAuthenticationTypes</I> is null reference.</para>
        /// </exception>
        /// <exception cref="ArgumentException">
        /// <para><I>name</I> is null reference or empty string.</para>
        /// </exception>
        public AdmSpmlClientAdapterDescriptor(string key, string name, AdsCollection supportedAuthenticationTypes)
        {
            // Only null is rejected for the key; an empty key is accepted, unlike the name.
            if (key == null)
            {
                throw new ArgumentNullException("key");
            }
            // Name must be non-empty, presumably because it is shown to users; an empty string
            // throws ArgumentException rather than ArgumentNullException.
            ExceptionHelper.ThrowIfNullOrEmpty(name, "name");
            if (supportedAuthenticationTypes == null)
            {
                throw new ArgumentNullException("supportedAuthenticationTypes");
            }

            this.key = key;
            this.name = name;
            // The collection is stored by reference, so later changes to it by the caller show
            // through SupportedAuthenticationTypes.
            this.supportedAuthenticationTypes = supportedAuthenticationTypes;
        }

        /// <summary>
        /// Gets adapter unique key.
        /// </summary>
        /// <remarks>
        /// This read-only property corresponds to the <b>Key</b> property
        /// of the SPML Client Adapter Descriptor (<A HREF="#AdmSpmlClientAdapterDescriptor">AdmSpmlClientAdapterDescriptor</A>) object.
        /// </remarks>
        public string Key
        {
            get
            {
                return this.key;
            }
        }

        /// <summary>
        /// Gets adapter friendly name.
        /// </summary>
        /// <remarks>
        /// This read-only property corresponds to the <b>Name</b> property
        /// of the SPML Client Adapter Descriptor (<A HREF="#AdmSpmlClientAdapterDescriptor">AdmSpmlClientAdapterDescriptor</A>) object.
        /// </remarks>
        public string Name
        {
            get
            {
                return name;
            }
        }

        /// <summary>
        /// Gets an array of authentication types that this SPML provider (adapter)
        /// supports.
        /// </summary>
        /// <remarks>
        /// <para>
        /// This read-only property corresponds to the <b>SupportedAuthenticationTypes</b>
        /// property of the SPML Client Adapter Descriptor (<A HREF="#AdmSpmlClientAdapterDescriptor">AdmSpmlClientAdapterDescriptor</A>) object.
        /// </para>
        /// <para>
        /// Type of the returned elements depends on the adapter type. See SPML
        /// provider adapter documention for details.
        /// </para>
        /// </remarks>
        public IADsCollection SupportedAuthenticationTypes
        {
            // Element type is not checked here; callers must know the adapter to interpret the
            // items.
            get
            {
                return supportedAuthenticationTypes;
            }
        }

        #endregion

        /// <summary>
        /// All fields are assigned only in the constructor, so the descriptor is immutable apart
        /// from the shared collection.
        /// </summary>
        private string key;
        private string name;
        private AdsCollection supportedAuthenticationTypes;
    }
}
