/*
 * Abstract base for PowerShell navigation providers over directory objects. It adapts the
 * inherited CmdletProvider methods to the module's IPowerShellObject and IPowerShellProvider
 * interfaces by forwarding each explicit interface member to the protected method of the same
 * name. Path parsing runs from ParsePath through CreateParserSettings, which combines PathFormat
 * with GetDriveInfo. The format comes from the CommonProviderParameters dynamic parameters when
 * present and otherwise from the drive. Derived providers must implement the security descriptor,
 * property and help members.
 */
using System;
using System.Collections.ObjectModel;
using System.Management.Automation;
using System.Management.Automation.Provider;
using System.Net;
using System.Security.AccessControl;
using System.DirectoryServices;
using Daldalio.Adaxes.PowerShellModule.Core;

namespace Daldalio.Adaxes.PowerShellModule.Provider
{
    public abstract class BaseProvider : NavigationCmdletProvider, ISecurityDescriptorCmdletProvider, IPropertyCmdletProvider, ICmdletProviderSupportsHelp, IPowerShellProvider, IPowerShellObject
    {
        #region IPowerShellObject members
        ISessionState IPowerShellObject.SessionState
        {
            // Each read wraps the current SessionState in a new SessionStateWrapper, so two reads
            // do not return the same object.
            get { return new SessionStateWrapper(SessionState); }
        }

        bool IPowerShellObject.Stopping
        {
            get { return Stopping; }
        }

        bool IPowerShellObject.ShouldContinue(string query, string caption)
        {
            return ShouldContinue(query, caption);
        }

        bool IPowerShellObject.ShouldContinue(string query, string caption, ref bool yesToAll, bool noToAll)
        {
            return ShouldContinue(query, caption, ref yesToAll, ref noToAll);
        }

        bool IPowerShellObject.ShouldProcess(string target, string action)
        {
            return ShouldProcess(target, action);
        }

        bool IPowerShellObject.ShouldProcess(string verboseDescription, string verboseWarning, string caption)
        {
            return ShouldProcess(verboseDescription, verboseWarning, caption);
        }

        void IPowerShellObject.ThrowTerminatingError(ErrorRecord errorRecord)
        {
            ThrowTerminatingError(errorRecord);
        }

        void IPowerShellObject.WriteDebug(string text)
        {
            WriteDebug(text);
        }

        void IPowerShellObject.WriteError(ErrorRecord errorRecord)
        {
            WriteError(errorRecord);
        }

        void IPowerShellObject.WriteProgress(ProgressRecord progressRecord)
        {
            WriteProgress(progressRecord);
        }

        void IPowerShellObject.WriteVerbose(string text)
        {
            WriteVerbose(text);
        }

        void IPowerShellObject.WriteWarning(string text)
        {
            WriteWarning(text);
        }
        #endregion

        #region SecurityDescriptor
        #region Abstract methods
        abstract public void GetSecurityDescriptor(string path, AccessControlSections includeSections);
        abstract public void SetSecurityDescriptor(string path, ObjectSecurity securityDescriptor);
        #endregion

        #region Default implementation
        /// <summary>
        /// Ignores the path and sections and returns an empty ActiveDirectorySecurity, which a
        /// derived SetSecurityDescriptor can then fill.
        /// </summary>
        public ObjectSecurity NewSecurityDescriptorFromPath(string path,
            AccessControlSections includeSections)
        {
            return new ActiveDirectorySecurity();
        }

        /// <summary>
        /// The type name and sections are ignored as well; every call returns a new, empty
        /// ActiveDirectorySecurity.
        /// </summary>
        public ObjectSecurity NewSecurityDescriptorOfType(string type,
            AccessControlSections includeSections)
        {
            return new ActiveDirectorySecurity();
        }
        #endregion
        #endregion

        #region Property
        #region Abstract methods
        abstract public void GetProperty(String path, Collection<String> providerSpecificPickList);
        abstract public object GetPropertyDynamicParameters(String path, Collection<String> providerSpecificPickList);
        abstract public void SetProperty(String path, PSObject propertyValue);
        abstract public object SetPropertyDynamicParameters(String path, PSObject propertyValue);
        abstract public void ClearProperty(String path, Collection<String> propertyToClear);
        abstract public object ClearPropertyDynamicParameters(String path, Collection<String> propertyToClear);
        #endregion
        #endregion

        #region ICmdletProviderSupportsHelp Members
        abstract public String GetHelpMaml(String helpItemName, String path);
        #endregion

        #region PowerShell provider specific functionality
        /// <summary>
        /// Resolves credentials in order of precedence: the cmdlet's -Credential if it has a
        /// non-empty user name, then the credential of the current drive, else null.
        /// </summary>
        protected NetworkCredential NetworkCredential
        {
            get
            {
                if (Credential != null && !string.IsNullOrEmpty(Credential.UserName))
                {
                    return Credential.GetNetworkCredential();
                }

                // Only a drive of the module's DriveInfo type is consulted here; a drive of
                // another type, or no drive, yields null rather than going through GetDriveInfo.
                DriveInfo driveInfo = PSDriveInfo as DriveInfo;
                if ((driveInfo != null) && (driveInfo.Credential != null) && !string.IsNullOrEmpty(driveInfo.Credential.UserName))
                {
                    return driveInfo.Credential.GetNetworkCredential();
                }

                return null;
            }
        }
        #endregion

        #region IPowerShellProvider Members
        bool IPowerShellProvider.Force
        {
            // Force is a SwitchParameter; the conversion yields true only when the switch was
            // given.
            get { return (bool)Force; }
        }

        /// <summary>
        /// Dynamic parameters win when they are a CommonProviderParameters instance. Otherwise the
        /// drive decides, and with no drive EmptyDriveInfo supplies X500.
        /// </summary>
        public PathFormat PathFormat
        {
            get
            {
                CommonProviderParameters dynamicParameters = DynamicParameters as CommonProviderParameters;
                if (dynamicParameters != null)
                {
                    return dynamicParameters.FormatType;
                }
                return GetDriveInfo().PathFormat;
            }
        }

        string IPowerShellProvider.GetChildName(string path)
        {
            return GetChildName(path);
        }

        void IPowerShellProvider.WriteItemObject(object item, string path, bool isContainer)
        {
            WriteItemObject(item, path, isContainer);
        }

        void IPowerShellProvider.WriteSecurityDescriptorObject(ObjectSecurity securityDescriptor, string path)
        {
            WriteSecurityDescriptorObject(securityDescriptor, path);
        }
        #endregion

        #region Internal methods
        /// <summary>
        /// Captures the current path format and drive at call time, so the settings reflect the
        /// dynamic parameters of the running command.
        /// </summary>
        internal ProviderPathParserSettings CreateParserSettings()
        {
            return new ProviderPathParserSettings(PathFormat, GetDriveInfo());
        }

        /// <summary>
        /// Seeds FormatType with the drive's format so that, when the user omits -FormatType,
        /// PathFormat still returns the drive's format instead of the enum's zero value.
        /// </summary>
        internal void InitDynamicParametersToDefault(CommonProviderParameters parameters)
        {
            IAdmDriveInfo driveInfo = GetDriveInfo();
            parameters.FormatType = driveInfo.PathFormat;
        }

        /// <summary>
        /// Virtual so a derived provider can replace parsing. The default builds a parser for the
        /// current settings through ProviderPathParser.CreateParser and parses the path with it.
        /// </summary>
        internal virtual ProviderPath ParsePath(string path)
        {
            return ProviderPathParser.CreateParser(CreateParserSettings()).ParsePath(path);
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Covers three cases: no drive at all gives an EmptyDriveInfo, and a drive that already
        /// implements IAdmDriveInfo is returned as is. Any other PSDriveInfo is wrapped in a new
        /// DriveInfo on each call.
        /// </summary>
        private IAdmDriveInfo GetDriveInfo()
        {
            if (PSDriveInfo == null)
            {
                return new EmptyDriveInfo();
            }

            IAdmDriveInfo driveInfo = PSDriveInfo as IAdmDriveInfo;
            if (driveInfo != null)
            {
                return driveInfo;
            }

            //If we came here, then the current CmdletProvider is intended to work
            //with non-Adm DriveInfo. Construct Adm DriveInfo.
            return new DriveInfo(PSDriveInfo);
        }

        private class EmptyDriveInfo : IAdmDriveInfo
        {
            public System.Management.Automation.PSCredential Credential
            {
                get { return PSCredential.Empty; }
            }

            public string Name
            {
                get { return string.Empty; }
            }

            public string Root
            {
                get { return string.Empty; }
            }

            public PathFormat PathFormat
            {
                get { return PathFormat.X500; }
            }

            public string TranslateCanonicalNameToDN(string canonicalName, string server)
            {
                return DriveInfo.TranslateCanonicalNameToDN(canonicalName, server, Credential);
            }

            public ServerInfo GetServerInfo(string server)
            {
                return ServerInfoFetcher.Fetch(server);
            }
        }
        #endregion
    }
}
