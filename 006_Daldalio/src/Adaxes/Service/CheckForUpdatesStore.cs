/*
 * Reports whether a newer product version is available and licensed, while the settings part of
 * the store is fixed: Get returns constant settings, and Set and UpgradeToVersion throw
 * NotSupportedException. CheckForUpdates builds current-version info from the running environment.
 * It builds a new-version record only when the cached update info names a higher version than the
 * running one. The license check for that version goes through the service settings object that
 * the base store binds to. HasUpdates turns that result into a yes/no answer, and because
 * CheckForUpdates always sets InstallScheduled to false, the answer depends only on whether a
 * licensed newer version exists.
 */
using System;

using Daldalio.Adaxes.CheckForUpdates;
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Interop.Adsi.Management;
using Daldalio.Adaxes.Licensing;
using Daldalio.Adaxes.Management;
using Daldalio.Adaxes.Models.ServiceConfiguration.Updates;

namespace Daldalio.Adaxes.Service;

/// <summary>
/// Implements a <see cref="ICheckForUpdatesStore"/> that checks for available product updates.
/// </summary>
internal class CheckForUpdatesStore : SettingsStoreBase<AdaxesUpdateSettingsDto>, ICheckForUpdatesStore
{
	public CheckForUpdatesStore(ClientContext clientContext)
		: base(clientContext)
	{
	}

	/// <summary>
	/// Builds new settings on each call instead of reading stored ones, so automatic installation
	/// always reads as enabled.
	/// </summary>
	public override AdaxesUpdateSettingsDto Get()
	{
		return new AdaxesUpdateSettingsDto
		{
			AutoInstallUpdates = true
		};
	}

	public override void Set(AdaxesUpdateSettingsDto value)
	{
		throw new NotSupportedException();
	}

	/// <inheritdoc/>
	public bool HasUpdates()
	{
		CheckForUpdatesResultDto r = CheckForUpdates();

		// AvailableVersion is null when there is no cached info or the cached version is not
		// newer. AllowedByLicense is also false when the license query fails with E_PENDING or
		// E_FAIL.
		if (r.AvailableVersion is null || !r.AvailableVersion.AllowedByLicense)
			return false;

		return !r.InstallScheduled;
	}

	/// <inheritdoc/>
	public CheckForUpdatesResultDto CheckForUpdates()
	{
		CheckForUpdatesVersionCurrentDto current = CreateCurrentVersionInfo();
		CheckForUpdatesInfoXmlDocument? updateInfo = CheckForUpdatesInfoCache.Instance.GetInfo();
		CheckForUpdatesVersionNewDto? available = null;

		// An equal or older cached version leaves available null, so no license query is made in
		// that case.
		if (updateInfo != null && updateInfo.Version > AdaxesEnvironment.Version)
		{
			available = CreateNewVersionInfo(updateInfo);
		}

		return new CheckForUpdatesResultDto
		{
			CurrentVersion = current,
			AvailableVersion = available,
			InstallScheduled = false
		};
	}

	public void UpgradeToVersion(string version)
	{
		throw new NotSupportedException();
	}

	private CheckForUpdatesVersionCurrentDto CreateCurrentVersionInfo()
	{
		CheckForUpdatesVersionCurrentDto current = new CheckForUpdatesVersionCurrentDto
		{
			Version = AdaxesEnvironment.Version.ToString(),
			CommercialVersion = new CheckForUpdatesCommercialVersionDto
			{
				Name = AdaxesEnvironment.GetProductNameAndVersion(true, false)
			},
			ReleaseDate = LicenseVerifierConstants.ReleaseDate,
			SupportEnded = false
		};
		return current;
	}

	private CheckForUpdatesVersionNewDto CreateNewVersionInfo(CheckForUpdatesInfoXmlDocument updateInfo)
	{
		// The service settings object is bound again on every call, and its ProductInfo is cast to
		// the queries interface before the license check.
		IAdmCheckForUpdatesQueries productInfo = (IAdmCheckForUpdatesQueries)GetServiceSettings().ProductInfo;
		string version = updateInfo.Version.ToString();
		bool allowedByLicense;
		try
		{
			allowedByLicense = productInfo.CanUseNewVersionWithCurrentLicense(updateInfo.ReleaseDate, version);
		}
		catch (System.Runtime.InteropServices.COMException e) when (e.HResult == unchecked((int)0x8000000A) /*E_PENDING*/
			|| e.HResult == unchecked((int)0x80004005) /*E_FAIL*/)
		{
			// These two COM results count as "not allowed" instead of failing the whole update
			// check; any other COMException still propagates to the caller.
			allowedByLicense = false;
		}

		CheckForUpdatesVersionNewDto newVersion = new CheckForUpdatesVersionNewDto
		{
			Version = version,
			CommercialVersion = new CheckForUpdatesCommercialVersionDto
			{
				Name = updateInfo.ProductName
			},
			ReleaseDate = updateInfo.ReleaseDate,
			WhatsNewUrl = updateInfo.ReleaseNotesUrl,
			AllowedByLicense = allowedByLicense
		};
		return newVersion;
	}

	private IAdmServiceSettings GetServiceSettings()
	{
		return (IAdmServiceSettings)BindToObject(AdmServiceSettings.ServiceSettingsObjectPath);
	}
}
