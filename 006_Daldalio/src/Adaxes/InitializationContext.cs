namespace Daldalio.Adaxes
{
	using System;
	using System.Collections.Generic;
	using System.Globalization;
	using System.DirectoryServices.Protocols;

	using Daldalio.Adaxes.Adsi;
	using Daldalio.Adaxes.Backend;
	using Daldalio.Adaxes.Interop.Adsi;
	using Daldalio.Adaxes.Ldap;
	using Daldalio.Adaxes.Management;
	using Daldalio.Adaxes.Utils;
	using Daldalio.Adaxes.Interop.Adsi.Cache;

	/// <summary>
	/// What the start-up steps of the service (see Initializer) need to know about this start:
	/// whether it is the first start of this service instance, whether it follows a restore from a
	/// backup, which product version last ran on the configuration set, and the values the
	/// installer left (see <see cref="IInitFile"/>). It is built once per start, before the backend
	/// is initialized; the steps add the actions that must run after all of them to
	/// <see cref="AfterInitActions"/>.
	/// </summary>
	/// <remarks>
	/// The first-start flag and the restore information are kept on the service settings object,
	/// the product version that last ran on the configuration set on the configuration set
	/// settings object. An object that does not exist yet (the service settings object before the
	/// first start has created it) counts as holding no value.
	/// </remarks>
	public class InitializationContext
	{
		private readonly IInitFile initFile;
		private readonly bool isFirstStart;
		private readonly InitRestoreConfigurationInfo restoreConfigurationInfo;
		private readonly Version configurationSetMaxVersion;
		private readonly List<Action> afterInitActions = new List<Action>();

		public InitializationContext()
			: this(new InitFileReader())
		{
		}

		public InitializationContext(IInitFile initFile)
		{
			if (initFile == null)
			{
				throw new ArgumentNullException(nameof(initFile));
			}
			this.initFile = initFile;

			string firstStartPerformed = ReadBackendValue(AdmServiceSettings.ServiceSettingsObjectPath, AttributeNames.AdmFirstStartInitializationPerformed);
			isFirstStart = !String.Equals(firstStartPerformed, "TRUE", StringComparison.OrdinalIgnoreCase);
			restoreConfigurationInfo = InitRestoreConfigurationInfo.Deserialize(
				ReadBackendValue(AdmServiceSettings.ServiceSettingsObjectPath, AttributeNames.AdmRestoreConfigurationInfo));

			string maxVersion = ReadBackendValue(AdmConfigurationSetSettings.ConfigurationSetSettingsPath, AttributeNames.AdmServiceMaxVersion);
			configurationSetMaxVersion = Version.TryParse(maxVersion, out Version version) ? version : null;
		}

		/// <summary>
		/// True until a start of this service instance has run every start-up step
		/// (<see cref="SetFirstStartIsPerformedFlag"/>).
		/// </summary>
		public bool IsFirstStart
		{
			get { return isFirstStart; }
		}

		/// <summary>
		/// What the backup/restore tool left when it restored the configuration; null when this
		/// start does not follow a restore.
		/// </summary>
		public InitRestoreConfigurationInfo RestoreConfigurationInfo
		{
			get { return restoreConfigurationInfo; }
		}

		/// <summary>
		/// The highest product version that has run on the configuration set; null when no service
		/// has recorded one yet.
		/// </summary>
		public Version ConfigurationSetMaxVersion
		{
			get { return configurationSetMaxVersion; }
		}

		public CultureInfo InitializationCulture
		{
			get { return initFile.Culture; }
		}

		public Sid ServiceAdminSid
		{
			get { return initFile.ServiceAdminSid; }
		}

		public string ServiceInstallationId
		{
			get { return initFile.ServiceInstallationId; }
		}

		public string BackendReplicationSource
		{
			get { return initFile.BackendReplicationSource; }
		}

		public string WebInterfaceUrl
		{
			get { return initFile.WebInterfaceUrl; }
		}

		/// <summary>
		/// Actions the start-up steps leave to run after all of them have run.
		/// </summary>
		public IList<Action> AfterInitActions
		{
			get { return afterInitActions; }
		}

		/// <summary>
		/// True when a product version older than <paramref name="version"/> has run on the
		/// configuration set and this one is not older, that is, when this start is the first one
		/// after an upgrade across that version. A configuration set that no version has run on yet
		/// has nothing to upgrade.
		/// </summary>
		public bool IsItStartingAfterUpgrade(Version version)
		{
			return configurationSetMaxVersion != null
				&& configurationSetMaxVersion < version
				&& AdaxesEnvironment.Version >= version;
		}

		/// <summary>
		/// Records the version of this service on the configuration set settings object when it is
		/// higher than the one recorded there. A failure is thrown to the caller.
		/// </summary>
		public void SaveCurrentVersionIfGreaterThanMax()
		{
			Version currentVersion = AdaxesEnvironment.Version;
			if (configurationSetMaxVersion != null && currentVersion <= configurationSetMaxVersion)
			{
				return;
			}

			IAdmObject configurationSetSettings = AdmObjectBinder.BindToObject(
				AdmConfigurationSetSettings.ConfigurationSetSettingsPath, null, false, null);
			configurationSetSettings.Put(AttributeNames.AdmServiceMaxVersion, currentVersion.ToString());
			configurationSetSettings.SetInfoEx(new string[] { AttributeNames.AdmServiceMaxVersion });
		}

		/// <summary>
		/// Marks the first start of this service instance as done, so the next start is not a
		/// first one.
		/// </summary>
		public static void SetFirstStartIsPerformedFlag()
		{
			IAdmObject serviceSettings = AdmObjectBinder.BindToObject(
				AdmServiceSettings.ServiceSettingsObjectPath, null, false, null);
			serviceSettings.Put(AttributeNames.AdmFirstStartInitializationPerformed, true);
			serviceSettings.SetInfoEx(new string[] { AttributeNames.AdmFirstStartInitializationPerformed });
		}

		/// <summary>
		/// Removes the restore information, so only the first start after a restore sees it.
		/// </summary>
		public static void ResetRestoreConfigurationInfo()
		{
			IAdmObject serviceSettings = AdmObjectBinder.BindToObject(
				AdmServiceSettings.ServiceSettingsObjectPath, null, false, null);
			serviceSettings.PutEx(ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_CLEAR, AttributeNames.AdmRestoreConfigurationInfo, null);
			serviceSettings.SetInfoEx(new string[] { AttributeNames.AdmRestoreConfigurationInfo });
		}

		/// <summary>
		/// Read straight from the backend, as the backup/restore tool writes these values: the
		/// context is built before the start-up steps, so before the step that sets up the server
		/// information (OnPremiseServerInfoFactory) that binding an object needs. Null when the
		/// value cannot be read (the object does not exist yet).
		/// </summary>
		private static string ReadBackendValue(AdsPath path, string attributeName)
		{
			try
			{
				using (LdapConnection connection = new LdapConnectionBuilder(BackendInfo.Instance.DirectoryIdentifier).Build())
				{
					return new LdapSearchHelper(connection).GetTextValue(path.DN, attributeName, false);
				}
			}
			catch (DirectoryException)
			{
				return null;
			}
		}
	}
}
