namespace Daldalio.Adaxes.PowerShellModule.Commands
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Net;
    using System.Management.Automation;
    using System.Security;
    using System.Text;
    using Daldalio.Adaxes.Adsi;
    using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
    using Daldalio.Adaxes.PowerShellModule.Directory;
    using Daldalio.Adaxes.PowerShellModule.Directory.TypeDescriptors;
    using Daldalio.Adaxes.PowerShellModule.Provider;
    using Daldalio.Adaxes.PowerShellModule.Resources;
    using Daldalio.Adaxes.PowerShellModule.Core;
    using Daldalio.Adaxes.PowerShellModule.Utils;
    using Daldalio.Adaxes.Utils;

    /// <summary>
    /// Resolves the connection, service, server and default paths from command parameters, falling
    /// back to the current provider location.
    /// </summary>
    internal abstract class BaseCommandExecutor<T> : CommandExecutor where T : class, IBaseCommand
    {
        protected const string BeginProcessOperationName = "BeginProcess";
        protected const string ProcessRecordOperationName = "ProcessRecord";
        protected const string EndProcessOperationName = "EndProcess";
        private readonly T command;
        private AdsConnection connection;
        private ProviderPath adaxesProviderCurrentPath;
        private bool adaxesProviderCurrentPathCreated;

        protected BaseCommandExecutor(T command)
        {
            this.command = command;
        }

        [SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate",
            Justification = "LANG")]
        protected ProviderPath AdaxesProviderCurrentPath
        {
            get
            {
                // A separate flag caches a null result too, so the location is parsed at most
                // once.
                if (!this.adaxesProviderCurrentPathCreated)
                {
                    this.adaxesProviderCurrentPath = CreateAdaxesProviderCurrentPath();
                    this.adaxesProviderCurrentPathCreated = true;
                }

                return this.adaxesProviderCurrentPath;
            }
        }

        protected T Command
        {
            get { return this.command; }
        }

        protected AdsConnection Connection
        {
            get
            {
                // Created lazily and once; credential, service and server are resolved in this
                // order because each later step uses the one before.
                if (this.connection == null)
                {
                    NetworkCredential credential = GetCredential();
                    IAdmService adaxesService = GetAdaxesService(credential);
                    string server = GetServer(adaxesService);

                    this.connection = AdsConnection.CreateConnection(server, credential, adaxesService);
                }

                return this.connection;
            }
        }
        #region Fetch object type filter

        protected static string AddFetchObjectTypeFilter(string originalLdapFilter, ADEntityTypeDescriptor typeDescriptor)
        {
            if (typeDescriptor.FetchObjectLdapFilter != null)
            {
                // Capacity covers the two filters plus the three wrapper characters "(&" and ")".
                // For example "(cn=a)" combined with "(objectClass=user)" gives
                // "(&(cn=a)(objectClass=user))".
                StringBuilder builder = new StringBuilder(originalLdapFilter.Length + typeDescriptor.FetchObjectLdapFilter.Length + 3);

                builder.Append("(&");
                builder.Append(originalLdapFilter);
                builder.Append(typeDescriptor.FetchObjectLdapFilter);
                builder.Append(")");

                return builder.ToString();
            }

            return originalLdapFilter;
        }

        #endregion

        protected string BuildErrorId(string operationName)
        {
            // For example "Namespace.Executor:ProcessRecord", so errors name both the executor and
            // the phase.
            return GetType().FullName + ":" + operationName;
        }

        /// <summary>
        /// Returns DN of the object which is current location of AD Adaxes provider to use as default path for many commands.
        /// </summary>
        /// <returns>Null if current location is not Adaxes path or AdaxesService or Server parameters are set where current path has another value.</returns>
        protected string GetDefaultPathFromCurrentPSPath()
        {
            if (this.AdaxesProviderCurrentPath != null
                && this.AdaxesProviderCurrentPath.ObjectDN != null)
            {
                // An unset parameter counts as matching; a set one must equal the location's
                // value, ignoring case.
                bool adaxesParameterEqualsLocation = Command.AdaxesService == null ||
                    StringComparer.OrdinalIgnoreCase.Equals(Command.AdaxesService, this.AdaxesProviderCurrentPath.AdaxesService);
                bool serverParameterEqualsLocation = Command.Server == null ||
                    StringComparer.OrdinalIgnoreCase.Equals(Command.Server, this.AdaxesProviderCurrentPath.Server);

                if(adaxesParameterEqualsLocation && serverParameterEqualsLocation)
                {
                    return AdaxesProviderCurrentPath.ObjectDN.ToString();
                }
            }

            return null;
        }

        protected string GetDefaultPartition()
        {
            return this.Connection.RootDse.DefaultNamingContext;
        }

        protected string GetSearchBase(string parameterSearchBase)
        {
            if (parameterSearchBase != null)
            {
                return parameterSearchBase;
            }

            // The current location is only used as a default when the server is not a global
            // catalog.
            if (!this.Connection.IsServerGlobalCatalog)
            {
                string defaultPath = GetDefaultPathFromCurrentPSPath();

                if (defaultPath != null)
                {
                    return defaultPath;
                }
            }

            // LDAP://RootDSE can be used only with GC
            // while LDAP://<partition> is recommended for any other server
            return this.Connection.IsServerGlobalCatalog ? "RootDSE" : this.GetDefaultPartition();
        }

        protected void SetNextOperationReason(AdsObjectAdapter objectAdapter)
        {
            IOperationReasonCommand cmd = this.Command as IOperationReasonCommand;

            // Only commands that implement IOperationReasonCommand and have a reason set affect
            // the next operation.
            if (null == cmd
                || null == cmd.Reason)
            {
                return;
            }

            // setting next operation reason
            ((INextOperationReason)objectAdapter.AdsObject).SetReason(new OperationReasonInfo(cmd.Reason, cmd.ReasonLabel));
        }

        protected void WriteLastOperationExecutionLog(AdsObjectAdapter adsObjectAdapter)
        {
            ExecutionLogWriter.WriteLastOperationExecutionLog(adsObjectAdapter, Command);
        }

        /// <summary>
        /// Searches object result from operation server and writes it to pipeline.
        /// </summary>
        /// <param name="objectAdapter">The object adapter to process, all information is taken from this object.</param>
        /// <param name="typeDescriptor">Type descriptor of supposed output object.</param>
        /// <remarks>
        /// This method can be used for get operations (e.g. GetADUserCommand) to use expected output object type, 
        /// not relying on the actual type of the object being got (because it could be not equivalent to data in OpetationResult).
        /// </remarks>
        protected void WriteObject(AdsObjectAdapter objectAdapter, ADEntityTypeDescriptor typeDescriptor)
        {
            // In case some new objects were created by the adapter (e.g. AdmGUID, group.dIsinguishedName.<newGuid>) we need to update
            // ADsPath, otherwise it could be empty.
            objectAdapter.UpdateAdsPath();

            AdsPath path = new AdsPath(objectAdapter.ADsPath);
			AdsConnection connection;

            // Reuses the current connection when the object lives on the same server; otherwise it
            // reads the object back from the server named in its path.
            if (StringComparer.OrdinalIgnoreCase.Equals(this.Connection.Server, path.Server))
            {
                connection = this.Connection;
            }
            else
            {
                connection = this.Connection.CreateConnectionToAnotherServer(path.Server);
            }

            ADEntity entity = connection.FetchDirectoryEntity(path.Path, null, typeDescriptor);

            Command.WriteObject(entity, false);
        }

        private ProviderPath CreateAdaxesProviderCurrentPath()
        {
            IPathInfo pathInfo = Command.SessionState.Path.CurrentLocation;

            // Location doesn't contain Adaxes provider at all, it's neither Adaxes object nor direcrectory location
            if (!StringComparer.Ordinal.Equals(pathInfo.Provider.Name, "AdaxesActiveDirectory"))
            {
                return null;
            }

            string path = pathInfo.ProviderPath;

            IAdmDriveInfo drive = pathInfo.Drive as IAdmDriveInfo;

            // A drive that is not IAdmDriveInfo cannot supply a path format, so it has no default
            // location.
            if (drive == null)
            {
                return null;
            }

            ProviderPathParser parser = ProviderPathParser.CreateParser(new ProviderPathParserSettings(
                drive.PathFormat,
                drive));

            try
            {
                return parser.ParsePath(path);
            }
            catch (FormatException)
            {
                // An unparsable location is treated as no location and raises no error.
                return null;
            }
        }

        private NetworkCredential GetCredential()
        {
            PSCredential userCredential = Command.Credential;

            // Empty default credentials have a null UserName and fall through to the drive
            // credential and then to null.
            if (userCredential != null && userCredential.UserName != null)
            {
                return userCredential.GetNetworkCredential();
            }

            // If credential was not given we will try to look for default credential specified in Adaxes provider
            IPathInfo pathInfo = Command.SessionState.Path.CurrentLocation;

            if (StringComparer.Ordinal.Equals(pathInfo.Provider.Name, "AdaxesActiveDirectory"))
            {
                PSCredential driveCredential = pathInfo.Drive.Credential;

                if (driveCredential != null && driveCredential.UserName != null)
                {
                    return driveCredential.GetNetworkCredential();
                }
            }

            return null;
        }

        private IAdmService GetAdaxesService(NetworkCredential credential)
        {
            string adaxesService = null;

            // Adaxes service can be taken from "AdaxesService" parameter to the command
            // or from the Adaxes provider path.
            if (Command.AdaxesService != null)
            {
                adaxesService = Command.AdaxesService;
            }
            else if (this.AdaxesProviderCurrentPath != null
                && this.AdaxesProviderCurrentPath.Root == ProviderRoot.Adaxes)
            {
                adaxesService = this.AdaxesProviderCurrentPath.AdaxesService;
            }

            if (adaxesService != null)
            {
                // With no service named, null is returned and the connection is made without a
                // service.
                return AdmServiceFinder.Instance.FindService(adaxesService, credential);
            }

            return null;
        }

        private string GetServer(IAdmService adaxesService)
        {
            // If server name was given explicitly use it
            if (Command.Server != null)
            {
                return Command.Server;
            }

            if (this.AdaxesProviderCurrentPath != null
                && this.AdaxesProviderCurrentPath.Server != null)
            {
                // If server was not given we will try to find default server for Adaxes service
                // and use path server if possible.
                if (adaxesService == null)
                {
                    return this.AdaxesProviderCurrentPath.Server;
                }
                else
                {
                    // If Adaxes service was not given, or if it is equal to one from AD provider's path
                    // use server from this path.
                    if (Command.AdaxesService == null
                        || StringComparer.OrdinalIgnoreCase.Equals(this.AdaxesProviderCurrentPath.AdaxesService, adaxesService.DnsHostName))
                    {
                        return this.AdaxesProviderCurrentPath.Server;
                    }
                }
            }

            // Last resort is the domain of the local computer.
            return ADInfrastructureHelper.GetComputerDomainName(null);
        }
    }
}
