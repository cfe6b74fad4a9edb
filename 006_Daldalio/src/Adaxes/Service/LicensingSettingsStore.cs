/*
 * Exposes the product license: its raw bytes, the details parsed from it, and a status summary for
 * the UI. The license is read as a binary attribute of the configuration set settings object and
 * is written through the same object's SetLicense. An empty license is either waiting to be
 * processed or means evaluation mode. A license that is present is parsed into details and
 * validated into one of the status DTOs, which the nested factory builds. ParseLicense runs the
 * same parsing on supplied bytes without storing them.
 */
using System;
using System.Globalization;
using System.IO;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Interop.Adsi.Management;
using Daldalio.Adaxes.Licensing;
using Daldalio.Adaxes.Management;
using Daldalio.Adaxes.Models.ServiceConfiguration.Licensing;
using Daldalio.Adaxes.Resources;

namespace Daldalio.Adaxes.Service;

internal class LicensingSettingsStore(ClientContext clientContext)
    : SettingsStoreBase<LicensingSettingsDto>(clientContext), ILicensingSettingsStore
{
    public override LicensingSettingsDto Get() => new()
    {
        License = GetCurrentAdaxesLicense(),
    };

    public override void Set(LicensingSettingsDto value)
        => GetConfigSetSettings(true).SetLicense(value.License!);

    public LicensingStatus GetStatus()
        => AdmProductInfo.LicensingStatus;

    public LicensingDetailsBaseDto GetDetails()
    {
        var bytes = GetCurrentAdaxesLicense();
        // An empty license with processing still under way is reported as processing. An empty
        // license without processing throws the license-absent message.
        if (IsLicenseEmpty(bytes))
        {
            if (AdmProductInfo.IsLicenseProcessing)
            {
                return new LicensingDetailsProcessingDto();
            }
            throw new Exception(LicensingStrings.LicenseIsAbsent);
        }

        return CreateDetailsFrom(bytes);
    }

    public LicensingStatusDto GetDetailedStatus()
    {
        var bytes = GetCurrentAdaxesLicense();
        var licenseEmpty = IsLicenseEmpty(bytes);
        var factory = new LicensingStatusDtoFactory();
        // Processing takes precedence over everything else, and the flag passed on tells whether
        // the license is still empty, which means evaluation. An empty license that is not being
        // processed means evaluation mode.
        if (AdmProductInfo.IsLicenseProcessing)
        {
            return factory.CreateProcessing(licenseEmpty);
        }

        if (licenseEmpty)
        {
            return factory.CreateEvaluation();
        }
        
        return CreateDetailedStatusFrom(bytes, factory);
    }

    public int GetNumberOfUsersRequiringLicense() =>
        UsersRequiringLicense.Instance.GetCount();
    
    public LicensingParseResultDto ParseLicense(LicensingSettingsDto? value)
    {
        // Null input, or a null License inside it, yields an empty details DTO and an invalid
        // status; nothing is saved.
        var details = CreateDetailsFrom(value?.License);
        var factory = new LicensingStatusDtoFactory();
        var expectedStatus = CreateDetailedStatusFrom(value?.License, factory);
        return new LicensingParseResultDto()
        {
            Details = details,
            ExpectedStatus = expectedStatus,
        };
    }

    private IAdmConfigurationSetSettings3 GetConfigSetSettings(bool pipelined)
    {
        var path = AdmConfigurationSetSettings.ConfigurationSetSettingsPath;
        var obj = BindToObject(path);
        return (IAdmConfigurationSetSettings3)(pipelined ? obj : obj.AsNonPipelined());
    }

    private byte[]? GetCurrentAdaxesLicense()
    {
        var obj = (IAdmObject)GetConfigSetSettings(false);
        var propertyName = "adm-LicenseInfo";
        // Returns null when the attribute has no value.
        var licenseBin = AdsiHelper.GetAttributeValue(obj, propertyName, (byte[]?)null, false);
        return licenseBin;
    }

    private LicensingDetailsDto CreateDetailsFrom(byte[]? bytes)
    {
        if (IsLicenseEmpty(bytes))
        {
            return new LicensingDetailsDto();
        }

        // this will created the brief details even in case of license
        // incompatibility/expiration
        var licenseXml = CreateLicenseXmlDocument(bytes!);
        // XML that cannot be parsed produces an empty details DTO instead of an exception.
        if (licenseXml == null)
        {
            return new LicensingDetailsDto();
        }

        var upgradeProtectionEndDate = licenseXml.UpgradeProtectionEndDate;
        if (licenseXml.UpgradeProtectionEndDate != null)
        {
            if (licenseXml.IssueDate != null)
            {
                // An upgrade protection end date that equals the issue date is treated as having
                // no upgrade protection and is reported as null. DateTime.Equals compares ticks
                // only, so the date kinds do not matter.
                if (DateTime.Equals(licenseXml.UpgradeProtectionEndDate.Value, licenseXml.IssueDate.Value))
                {
                    upgradeProtectionEndDate = null;
                }
            }
        }

        return new LicensingDetailsDto
        {
            Id = licenseXml.Id,
            IssueDate = licenseXml.IssueDate,
            IssuedFor = licenseXml.IssuedFor,
            Company = licenseXml.Company,
            Email = licenseXml.Email,
            ExpirationDate = licenseXml.ExpirationDate,
            Note = licenseXml.Details,
            NumOfUsers = licenseXml.AllowedUsersNumber,
            Owner = licenseXml.Owner,
            UpgradeProtectionEndDate = upgradeProtectionEndDate,
        };
    }

    private LicensingStatusDto CreateDetailedStatusFrom(
        byte[]? bytes, LicensingStatusDtoFactory factory)
    {
        if (IsLicenseEmpty(bytes))
        {
            return factory.CreateInvalid();
        }

        try
        {
            using Stream stream = new MemoryStream(bytes!);
            // Full validation happens here: LoadFromXml throws InvalidLicenseException when the
            // license is expired, incompatible or invalid.
            new AdaxesLicense().LoadFromXml(stream);
        }
        catch (InvalidLicenseException e)
        {
            var license = CreateLicenseXmlDocument(bytes!);
            switch (e.Type)
            {
                case InvalidLicenseExceptionType.Expired:
                    // An expired license is still reported as installed, showing its expiration
                    // date, as long as its XML can be read.
                    return (license != null) ? factory.CreateInstalled(license) : factory.CreateInvalid();
                case InvalidLicenseExceptionType.Incompatible:
                    // An incompatible license keeps its version and dates for the incompatible
                    // status. Unreadable XML falls back to invalid.
                    return (license != null) ? factory.CreateIncompatible(license) : factory.CreateInvalid();
                case InvalidLicenseExceptionType.Invalid:
                    return factory.CreateInvalid();
            }
        }

        return factory.CreateInstalled(CreateLicenseXmlDocument(bytes!));
    }

    private AdaxesLicenseXmlDocument? CreateLicenseXmlDocument(byte[] bytes)
    {
        try
        {
            using Stream stream = new MemoryStream(bytes);
            return AdaxesLicenseXmlDocument.LoadFromXml(stream);
        }
        catch
        {
            return null;
        }
    }

    /// <summary>
    /// Empty means null, zero bytes, or exactly one zero byte. For example, { 0 } is empty, but {
    /// 0, 0 } is not.
    /// </summary>
    private static bool IsLicenseEmpty(byte[]? bytes)
        => bytes == null || bytes.Length == 0 || (bytes.Length == 1 && bytes[0] == 0);

    private class LicensingStatusDtoFactory
    {
        public LicensingStatusDto CreateProcessing(bool evaluation)
            => new LicensingStatusProcessingDto()
            {
                UsersRequiringLicense = UsersRequiringLicense.Instance.GetCount(),
                Evaluation = evaluation,
            };

        public LicensingStatusDto CreateEvaluation()
        {
            // DaysLeft is the whole number of days from now in UTC to the evaluation end date,
            // truncated toward zero. For example, 10 days and 23 hours gives 10, and the value
            // turns negative once the end date has passed. DaysTotal is fixed at 30.
            var currentDate = DateTime.Now.ToUniversalTime();
            var totalDays = 30;
            var endDate = AdmProductInfo.EvaluationEndDate;
            return new LicensingStatusEvaluationDto()
            {
                UsersRequiringLicense = UsersRequiringLicense.Instance.GetCount(),
                DaysLeft = (endDate - currentDate).Days,
                DaysTotal = totalDays,
            };
        }

        public LicensingStatusDto CreateIncompatible(AdaxesLicenseXmlDocument license)
        {
            var productVersion = license.ProductVersion;
            string version = string.Empty;
            if (productVersion != null)
            {
                // Only the major and minor parts are used, so version 3.16.1 becomes "3.16". A
                // license without a version gives an empty string.
                version = string.Format(
                    CultureInfo.InvariantCulture, "{0}.{1}", productVersion.Major, productVersion.Minor);
            }

            return new LicensingStatusIncompatibleDto
            {
                UsersRequiringLicense = UsersRequiringLicense.Instance.GetCount(),
                VersionCurrent = version,
                ReleaseDateCurrent = license.UpgradeProtectionEndDate ?? license.IssueDate ?? DateTime.MinValue,
                ReleaseDateLatest = LicenseVerifierConstants.ReleaseDate,
            };
        }

        public LicensingStatusDto CreateInvalid()
            => new LicensingStatusInvalidDto()
            {
                UsersRequiringLicense = UsersRequiringLicense.Instance.GetCount(),
            };

        public LicensingStatusDto CreateInstalled(AdaxesLicenseXmlDocument license)
            => new LicensingStatusInstalledDto()
            {
                UsersRequiringLicense = UsersRequiringLicense.Instance.GetCount(),
                ExpirationDate = license.ExpirationDate,
                UsersMax = license.AllowedUsersNumber,
            };
    }
}
