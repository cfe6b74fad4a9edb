using System;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;

namespace Daldalio.Adaxes.Interop.Adsi.Spml
{
    /// <summary>
    ///     Represents a SPML connector.
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [Guid("665DDDE5-460C-47dd-AC3D-A28EE5D6E0BD")]
    public interface IAdmSpmlConnector : IAdmTop, IADs
    {
        /// <summary>
        ///     Gets the name of a connector.
        /// </summary>
        string ConnectorName
        {
            // Read-only through this interface.
            get;
        }

        /// <summary>
        ///     Gets or sets the description of a connector.
        /// </summary>
        string Description
        {
            get;
            set;
        }

        /// <summary>
        ///     Gets or sets the URI of an SPML provider.
        /// </summary>
        string ProviderUri
        {
            get;
            set;
        }

        /// <summary>
        ///     Gets or sets the target ID for SPML requests.
        /// </summary>
        string TargetId
        {
            get;
            set;
        }

        /// <summary>
        ///     Gets or sets the list of connected Active Directory domains.
        /// </summary>
        object ConnectedDomainGuids
        {
            // Passed as a VARIANT so that COM clients can supply an array.
            [return: MarshalAs(UnmanagedType.Struct)]
            get;
            [param: MarshalAs(UnmanagedType.Struct)]
            set;
        }

        /// <summary>
        ///     Gets or sets the list of enabled connector operations.
        /// </summary>
        object EnabledOperations
        {
            // Passed as a VARIANT, like ConnectedDomainGuids.
            [return: MarshalAs(UnmanagedType.Struct)]
            get;
            [param: MarshalAs(UnmanagedType.Struct)]
            set;
        }

        /// <summary>
        ///     Gets or sets the object-type map.
        /// </summary>
        IAdmSpmlObjectTypeMap ObjectTypeMapping
        {
            get;
            set;
        }

        /// <summary>
        ///     Gets or sets the properties map.
        /// </summary>
        IAdmSpmlPropertyMap PropertyMapping
        {
            get;
            set;
        }

        /// <summary>
        ///     Gets or sets a value that indicates whether a connector is disabled.
        /// </summary>
        bool Disabled
        {
            get;
            set;
        }

        /// <summary>
        /// Gets a value indicating whether credentials are specified for the connection.
        /// </summary>
        bool CredentialsSpecified
        {
            // Lets callers check for credentials without reading them; only PrincipalName is
            // exposed.
            get;
        }

        /// <summary>
        /// Gets the collection of available client adapters.
        /// </summary>
        IADsCollection AvailableAdapters
        {
            get;
        }

        /// <summary>
        /// Gets or sets the client adapter information.
        /// </summary>
        IAdmSpmlClientAdapterInfo Adapter
        {
            get;
            set;
        }

        /// <summary>
        /// Gets the principal name of the credentials.
        /// </summary>
        string PrincipalName
        {
            // Read-only; credentials are changed only through SetCredentials, and the password is
            // never returned.
            get;
        }

        /// <summary>
        /// Sets the SPML provider credentials.
        /// </summary>
        /// <param name="principalArg">Principal name.</param>
        /// <param name="passwordArg">Password.</param>
        void SetCredentials(string principalArg, string passwordArg);

        /// <summary>
        ///     Gets a SPML provider metadata fetcher.
        /// </summary>
        /// <param name="providerUri">Provider URI.</param>
        /// <returns>Provider metadata fetcher.</returns>
        IAdmSpmlProviderDataFetcher GetProviderDataFetcher(string providerUri);

        /// <summary>
        ///     Verifies the provider URI.
        /// </summary>
        void VerifyProviderUri();

        /// <summary>
        ///     Tries to connect to the SPML provider.
        /// </summary>
        void TestConnection(string principalArg, string passwordArg);
    }
}
