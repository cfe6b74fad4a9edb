using System;

using Daldalio.Adaxes.Interop.Adsi.Spml;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Adsi.Spml
{
    /// <summary>
    /// Provides information about authentication type supported by an SPML client.
    /// </summary>
    [Serializable]
    internal class AdmSpmlClientAdapterAuthType : IAdmSpmlClientAdapterAuthType
    {
        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="AdmSpmlClientAdapterAuthType"/> class.
        /// </summary>
        /// <param name="code">
        /// The authentication code value
        /// </param>
        /// <param name="name">
        /// The name of the authentication method.
        /// </param>
        /// <param name="description">
        /// The description text of the authentication type.
        /// </param>
        /// <exception cref="ArgumentException">
        /// <para><I>name</I> is null reference or empty string.</para>
        /// </exception>
        public AdmSpmlClientAdapterAuthType(int code, string name, string description)
        {
            // Only the name is validated; the code may be any integer and the description may be
            // null or empty.
            ExceptionHelper.ThrowIfNullOrEmpty(name, "name");

            this.code = code;
            this.name = name;
            // Description is stored as given, so the getter can return null.
            this.description = description;
        }

        /// <summary>
        /// Gets the authentication code value.
        /// </summary>
        /// <remarks>
        /// This read-only property corresponds to the<b>Code</b> property
        /// of the SPML Provider Authentication Type (<A HREF="#AdmSpmlClientAdapterDescriptor">AdmSpmlClientAdapterDescriptor</A>) object.
        /// </remarks>
        public int Code
        {
            get
            {
                return code;
            }
        }

        /// <summary>
        /// Gets the name of the authentication method.
        /// </summary>
        /// <remarks>
        /// This read-only property corresponds to the<b>Name</b> property
        /// of the SPML Provider Authentication Type (<A HREF="#AdmSpmlClientAdapterDescriptor">AdmSpmlClientAdapterDescriptor</A>) object.
        /// </remarks>
        public string Name
        {
            get
            {
                return name;
            }
        }

        /// <summary>
        /// Gets the description text of the authentication type.
        /// </summary>
        /// <remarks>
        /// This read-only property corresponds to the<b>Description</b> property
        /// of the SPML Provider Authentication Type (<A HREF="#AdmSpmlClientAdapterDescriptor">AdmSpmlClientAdapterDescriptor</A>) object.
        /// </remarks>
        public string Description
        {
            get
            {
                return description;
            }
        }

        /// <summary>
        /// These fields are written only by the constructor, keeping the object read-only through
        /// the COM interface.
        /// </summary>
        private int code;
        private string name;
        private string description;
    }
}
