/*
 * Holds one run's settings: the file and temporary paths, service information, the administrator
 * credential and two option flags, all fixed at construction. ArchiveInfo, CredentialsRestored and
 * the CrossProcessorData dictionary stay writable so that steps of the run can hand results to one
 * another. ReadLicense reads license data over LDAP with the stored credential.
 */
using System;
using System.Collections.Generic;
using System.DirectoryServices.Protocols;
using System.IO;
using System.Net;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.BackupRestore
{
	public class BackupRestoreContext
	{
		/// <summary>
		/// The backup path and temp folder must be non-empty and serviceInfo non-null; the
		/// credential is not checked. A temp folder C:\Temp\x puts archive contents in
		/// C:\Temp\x\archive.
		/// </summary>
		public BackupRestoreContext(string backupFilePath, string tmpFolderPath, ServiceInfo serviceInfo,
			NetworkCredential serviceAdministratorCredential, bool backupCredentials, bool restoreApprovalRequests)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(backupFilePath, "backupFilePath");
			ExceptionHelper.ThrowIfNullOrEmpty(tmpFolderPath, "tmpFolderPath");
			if (serviceInfo == null)
			{
				throw new ArgumentNullException("serviceInfo");
			}

			this.backupFilePath = backupFilePath;
			tmpDirectory = tmpFolderPath;
			archiveTmpDirectory = Path.Combine(tmpDirectory, "archive");
			this.serviceInfo = serviceInfo;
			this.serviceAdministratorCredential = serviceAdministratorCredential;
			this.backupCredentials = backupCredentials;
			this.restoreApprovalRequests = restoreApprovalRequests;
		}

		public ArchiveInfo? ArchiveInfo
		{
			get
			{
				return archiveInfo;
			}
			set
			{
				archiveInfo = value;
			}
		}

		public string ArchiveTmpDirectory => archiveTmpDirectory;

		public string BackupFilePath => backupFilePath;

		public NetworkCredential ServiceAdministratorCredential => serviceAdministratorCredential;

		public ServiceInfo ServiceInfo => serviceInfo;

		public string TmpDirectory => tmpDirectory;

		public bool BackupCredentials => backupCredentials;

		public bool RestoreApprovalRequests => restoreApprovalRequests;

		public IDictionary<string, object> CrossProcessorData => crossProcessorData;

		public bool CredentialsRestored
		{
			get
			{
				return credentialsRestored;
			}
			set
			{
				credentialsRestored = value;
			}
		}

		/// <summary>
		/// Each call opens a new connection to the backend server, binds with the stored credential
		/// and reads the binary adm-LicenseInfo attribute of the configuration set settings object.
		/// The connection is closed on return.
		/// </summary>
		public byte[]? ReadLicense()
		{
			using (LdapConnection connection = new LdapConnectionBuilder(serviceInfo.BackendInfo.InstanceInfo.Server).Build())
			{
				connection.Bind(serviceAdministratorCredential);
				LdapSearchHelper searchHelper = new(connection);

				return searchHelper.GetBinaryValue(serviceInfo.BackendInfo.ConfigurationSetSettingsDN, "adm-LicenseInfo", false);
			}
		}

		private ArchiveInfo? archiveInfo;
		private readonly string backupFilePath;
		private readonly string tmpDirectory;
		private readonly string archiveTmpDirectory;
		private readonly ServiceInfo serviceInfo;
		private readonly NetworkCredential serviceAdministratorCredential;
		private readonly bool backupCredentials;
		private readonly bool restoreApprovalRequests;
		private readonly Dictionary<string, object> crossProcessorData = [];
		private bool credentialsRestored;
	}
}
