using System.Globalization;

namespace Daldalio.Adaxes.Adsi.Microsoft365;

/// <summary>
/// Used for checking required service dependencies.
/// <para/>Quote from: https://docs.microsoft.com/en-us/azure/active-directory/active-directory-licensing-whatis-azure-portal
/// <para/>
/// "A required service is a service that must be enabled if the user is to receive a second service. For example, Yammer
/// Enterprise is a standalone service from Yammer. However, for a Microsoft Office 365 E1 subscription to work, the Yammer
/// Enterprise service is required to be enabled. In this case, if you want the user to have Office 365 E1, then you must
/// enable Yammer Enterprise to be compliant with the Office 365 licensing agreement. However, it is not required to enable
/// SharePoint Standard on the Project Online Essentials subscription. In this case, SharePoint is not considered a required
/// service, and you can choose to disable SharePoint Standard if you do not require that service for your users."
/// </summary>
internal static class M365ServiceDependencyChecker
{
    #region nested types

    /// <summary>
    /// Dependency purposes:
    /// <para/>(1) A service/sku could be assigned only if a specific other service is enabled;
    /// <para/>(2) Assigning of one service (or sku) might cause an error if another service is enabled.
    /// </summary>
    private class M365ServiceInfo
    {
        public M365ServiceInfo( M365ServiceGroup serviceGroup, M365ServiceGroup dependOnServiceGroup )
        {
            this.serviceGroup = serviceGroup;
            this.dependOnServiceGroup = dependOnServiceGroup;
        }

        public M365ServiceInfo( M365ServiceGroup serviceGroup, string[] dependOnServices )
        {
            this.serviceGroup = serviceGroup;
            dependOnServiceGroup = M365ServiceGroup.Unknown;
            this.dependOnServices = dependOnServices;
        }

        public M365ServiceGroup DependOnServiceGroup => dependOnServiceGroup;
        public string[] DependOnServices => dependOnServices;
        public M365ServiceGroup ServiceGroup => serviceGroup;

        private readonly M365ServiceGroup dependOnServiceGroup;
        private readonly string[] dependOnServices;
        private readonly M365ServiceGroup serviceGroup;
    }

    private enum M365ServiceGroup
    {
        Unknown,
        ExchangeOnline,
        LyncOnline,
        SharePointOnline
    }

    #endregion

    /// <summary>
    /// Service dependencies.
    /// <para/>Only services, which are dependent, are specified here.
    /// </summary>
    private static readonly Dictionary<string, M365ServiceInfo> services = new(
        StringComparer.OrdinalIgnoreCase )
        {
            ["SHAREPOINTWAC"] = new( M365ServiceGroup.Unknown, M365ServiceGroup.SharePointOnline ),
            ["SHAREPOINT_PROJECT"] = new( M365ServiceGroup.Unknown, M365ServiceGroup.SharePointOnline ),
            ["EXCHANGE_ANALYTICS"] = new( M365ServiceGroup.Unknown, M365ServiceGroup.ExchangeOnline ),
            ["THREAT_INTELLIGENCE"] = new( M365ServiceGroup.Unknown, M365ServiceGroup.ExchangeOnline ),
            ["O365_SB_Relationship_Management"] = new( M365ServiceGroup.Unknown, M365ServiceGroup.ExchangeOnline ),
            ["MCOEV"] = new( M365ServiceGroup.Unknown, M365ServiceGroup.LyncOnline ),
            ["MCOMEETADV"] = new( M365ServiceGroup.Unknown, M365ServiceGroup.LyncOnline ),
            ["RMS_S_PREMIUM"] = new( M365ServiceGroup.Unknown, ["RMS_S_ENTERPRISE"] ),
            ["RMS_S_PREMIUM2"] = new( M365ServiceGroup.Unknown, ["RMS_S_PREMIUM"] ),
            ["EXCHANGE_S_ARCHIVE_ADDON"] = new( M365ServiceGroup.Unknown, ["EXCHANGE_S_STANDARD"] ),
            ["INTUNE_SMBIZ"] = new( M365ServiceGroup.Unknown, ["INTUNE_A"] ),
            ["AAD_PREMIUM_P2"] = new( M365ServiceGroup.Unknown, ["AAD_PREMIUM"] ),
            ["VISIOONLINE"] = new( M365ServiceGroup.Unknown, ["SHAREPOINTSTANDARD", "SHAREPOINTENTERPRISE",
                "ONEDRIVE_BASIC", "ONEDRIVESTANDARD", "ONEDRIVEENTERPRISE"] ),
            ["SHAREPOINTENTERPRISE"] =
                new( M365ServiceGroup.SharePointOnline, M365ServiceGroup.Unknown ),
            ["SHAREPOINTDESKLESS"] =
                new( M365ServiceGroup.SharePointOnline, M365ServiceGroup.Unknown ),
            ["SHAREPOINTLITE"] =
                new( M365ServiceGroup.SharePointOnline, M365ServiceGroup.Unknown ),
            ["SHAREPOINTENTERPRISE_MIDMARKET"] =
                new( M365ServiceGroup.SharePointOnline, M365ServiceGroup.Unknown ),
            ["SHAREPOINTSTANDARD"] =
                new( M365ServiceGroup.SharePointOnline, M365ServiceGroup.Unknown ),
            ["SHAREPOINTSTANDARD_EDU"] =
                new( M365ServiceGroup.SharePointOnline, M365ServiceGroup.Unknown ),
            ["EXCHANGE_L_STANDARD"] =
                new( M365ServiceGroup.ExchangeOnline, M365ServiceGroup.Unknown ),
            ["EXCHANGE_S_STANDARD_MIDMARKET"] =
                new( M365ServiceGroup.ExchangeOnline, M365ServiceGroup.Unknown ),
            ["EXCHANGE_S_STANDARD"] =
                new( M365ServiceGroup.ExchangeOnline, M365ServiceGroup.Unknown ),
            ["EXCHANGE_S_DESKLESS"] =
                new( M365ServiceGroup.ExchangeOnline, M365ServiceGroup.Unknown ),
            ["EXCHANGE_S_ENTERPRISE"] =
                new( M365ServiceGroup.ExchangeOnline, M365ServiceGroup.Unknown ),
            ["EXCHANGE_S_ARCHIVE"] =
                new( M365ServiceGroup.ExchangeOnline, M365ServiceGroup.Unknown ),
            ["MCOLITE"] =
                new( M365ServiceGroup.LyncOnline, M365ServiceGroup.Unknown ),
            ["MCOSTANDARD_MIDMARKET"] =
                new( M365ServiceGroup.LyncOnline, M365ServiceGroup.Unknown ),
            ["MCOSTANDARD"] =
                new( M365ServiceGroup.LyncOnline, M365ServiceGroup.Unknown ),
        };

    /// <summary>
    /// Returns false with a message for the first enabled service whose required service is present
    /// in this same SKU but disabled. If the required service is absent from the SKU altogether, no
    /// error is raised here, because the dependency may be satisfied by another SKU.
    /// </summary>
    public static bool CanLicenseWithSkuBeAssigned( M365Sku sku, out string message )
    {
        foreach( var service in sku.Services )
        {
            if( !service.Enabled )
            {
                continue;
            }

            // Services missing from the dependency table have no dependency and are skipped.
            var serviceInfo = GetServiceInfo( service.ServiceName );
            if( serviceInfo is null )
            {
                continue;
            }

            Daldalio.Adaxes.Adsi.CloudServices.AdmM365Service? dependOnService = null;
            // A service depends either on a whole group or on a list of named services, never
            // both. The list constructor always sets the group to Unknown.
            if( serviceInfo.DependOnServiceGroup != M365ServiceGroup.Unknown )
            {
                dependOnService = GetServiceByGroup( sku, serviceInfo.DependOnServiceGroup );
            }
            else if( serviceInfo.DependOnServices is not null )
            {
                // The list is scanned in order and the first enabled named service found in the SKU
                // wins. If none is enabled, the first named service found is kept. For example, with
                // VISIOONLINE, a disabled SHAREPOINTSTANDARD found first does not fail the check
                // when ONEDRIVEENTERPRISE is enabled later in the SKU.
                foreach( var dependOn in serviceInfo.DependOnServices )
                {
                    var candidate = GetServiceByName( sku, dependOn );
                    if( candidate is not null && ( dependOnService is null || candidate.Enabled ) )
                    {
                        dependOnService = candidate;
                    }

                    if( dependOnService is not null && dependOnService.Enabled )
                    {
                        break;
                    }
                }
            }

            // A null dependOnService means the required service is not part of this SKU, which
            // counts as no conflict.
            if( dependOnService is not null && !dependOnService.Enabled )
            {
                message = string.Format( CultureInfo.CurrentCulture,
                    Daldalio.Adaxes.Resources.Microsoft365Strings.ErrorWillAssignLicenseWithoutRequiredServiceTemplate,
                    sku.DisplayName, service.ServiceDisplayName, dependOnService.ServiceDisplayName );

                return false;
            }
        }

        message = null;
        return true;
    }

    /// <summary>
    /// Finds the first service in Sku that belongs to the specified serviceGroup.
    /// <para/>Returns null if there is no such service.
    /// </summary>
    private static Daldalio.Adaxes.Adsi.CloudServices.AdmM365Service? GetServiceByGroup(
        M365Sku sku, M365ServiceGroup serviceGroup )
    {
        foreach( var service in sku.Services )
        {
            var serviceInfo = GetServiceInfo( service.ServiceName );

            if( serviceInfo is not null && serviceInfo.ServiceGroup == serviceGroup )
            {
                return service;
            }
        }

        return null;
    }

    /// <summary>
    /// Finds the first service in Sku with the specified serviceName.
    /// <para/>Returns null if there is no such service.
    /// </summary>
    private static Daldalio.Adaxes.Adsi.CloudServices.AdmM365Service? GetServiceByName(
        M365Sku sku, string serviceName )
    {
        foreach( var service in sku.Services )
        {
            if( StringComparer.OrdinalIgnoreCase.Equals( serviceName, service.ServiceName ) )
            {
                return service;
            }
        }

        return null;
    }

    /// <summary>
    /// Returns a detail message for the error code: LicenseOrServiceAssignmentError
    /// </summary>
    public static string? GetExtendedErrorMessageForAssignLicensesError(
        ICollection<M365LicenseAssignmentModification> licenseModifications )
    {
        foreach( var licenseModification in licenseModifications )
        {
            if( !licenseModification.IsBeingAssigned.HasValue )
            {
                continue;
            }

            if( licenseModification.IsBeingAssigned.Value )
            {
                var assignLicenseError =
                    GetAssignLicenseError( licenseModification.Sku, licenseModifications );
                if( !string.IsNullOrEmpty( assignLicenseError ) )
                {
                    return assignLicenseError;
                }
            }
            else
            {
                var revokeLicenseError =
                    GetRevokeLicenseError( licenseModification.Sku, licenseModifications );
                if( !string.IsNullOrEmpty( revokeLicenseError ) )
                {
                    return revokeLicenseError;
                }
            }
        }

        return null;
    }

    /// <summary>
    /// An error occurs when (in the general case):
    /// (1) Independent services are not disabled:
    /// assigning one sku to a user disables services enebled in the other being assigned skus:
    /// "An error has occurred:
    /// Sku1 and Sku2 assignment to the user is not allowed because Sku1 contains Service1 that is conflicting with Service2".
    /// (2) Dependent services are not enabled  :
    ///  assignment of one Sku to a user requiers having services enabled in the other being assigned skus:
    /// "An error has occurred:
    /// Sku1 assignment to the user is not allowed because Sku1 contains Service1 that requires Service2 enabled, which is not being assigned."
    /// <para/>
    /// Implementation details:
    /// exchange service's group is exchange, lync's - lync and so on.
    /// dependency service's group is a group of the service, which is being checked.
    /// for example: sharepoint's dependency group is exchange.
    /// each pair of service is analyzed: one from this Sku, the second from all sku in the Modifications.
    /// If one of the services from another sku is sharepoint, do not check for the exchange dependency group.
    /// so at the end of the for loop (of first), determine whether:
    /// (1) there was a sharepoint service in another sku, or
    /// (2) exchange service was disabled.
    /// </summary>
    private static string? GetAssignLicenseError( M365Sku sku,
        ICollection<M365LicenseAssignmentModification> licenseModifications )
    {
        foreach( var service in sku.Services )
        {
            if( !service.Enabled )
            {
                continue;
            }

            var serviceInfo = GetServiceInfo( service.ServiceName );

            var hasDependOnService = false;
            // This collects the names of group members that were seen but are not usable: they are
            // disabled, or their SKU will not be assigned. The set is reset for each service. The
            // OrdinalIgnoreCase comparer collapses names that differ only by case into one entry.
            var disabledRequiredServices = new HashSet<string>( StringComparer.OrdinalIgnoreCase );

            foreach( var licenseModification in licenseModifications )
            {
                foreach( var otherService in licenseModification.Sku.Services )
                {
                    if( service == otherService )
                    {
                        continue;
                    }

                    var otherServiceInfo = GetServiceInfo( otherService.ServiceName );

                    //if "service" depends on the group (otherServiceInfo.ServiceGroup), and still no dependant service is found:
                    if( serviceInfo != null
                        && serviceInfo.DependOnServiceGroup != M365ServiceGroup.Unknown
                        && !hasDependOnService
                        && otherServiceInfo is not null
                        && otherServiceInfo.ServiceGroup == serviceInfo.DependOnServiceGroup )
                    {
                        // A single enabled member of the required group in an assigned SKU
                        // satisfies the dependency. Group members seen before that one may already
                        // be in disabledRequiredServices, but the set is ignored once
                        // hasDependOnService is true.
                        if( licenseModification.WillBeAssigned && otherService.Enabled )
                        {
                            hasDependOnService = true;
                        }
                        else
                        {
                            disabledRequiredServices.Add( otherService.ServiceName );
                        }
                    }

                    // The duplicate and conflict checks below apply only to services that will
                    // really be enabled after assignment.
                    if( !licenseModification.WillBeAssigned || !otherService.Enabled )
                    {
                        continue;
                    }

                    // The same service name in two assigned SKUs is rejected, even when the two
                    // services belong to no group.
                    if( StringComparer.OrdinalIgnoreCase.Equals( service.ServiceName,
                            otherService.ServiceName ) )
                    {
                        return string.Format( CultureInfo.CurrentCulture,
                            Daldalio.Adaxes.Resources.Microsoft365Strings.ErrorAssignLicenseWithSameServiceTemplate,
                            sku.DisplayName, licenseModification.Sku.DisplayName, service.ServiceDisplayName );
                    }

                    // Two different enabled services from the same known group conflict. For
                    // example, EXCHANGE_S_STANDARD together with EXCHANGE_S_ENTERPRISE. Unknown is
                    // excluded so that ungrouped services never conflict with each other.
                    if( serviceInfo != null
                        && serviceInfo.ServiceGroup != M365ServiceGroup.Unknown
                        && otherServiceInfo != null
                        && otherServiceInfo.ServiceGroup != M365ServiceGroup.Unknown
                        && serviceInfo.ServiceGroup == otherServiceInfo.ServiceGroup )
                    {
                        return string.Format( CultureInfo.CurrentCulture,
                            Daldalio.Adaxes.Resources.Microsoft365Strings.ErrorAssignLicenseWithConflictingServicesTemplate,
                            sku.DisplayName, licenseModification.Sku.DisplayName, service.ServiceDisplayName,
                            otherService.ServiceDisplayName );
                    }
                }
            }

            // This runs only after all SKUs have been scanned. If the required group never appears
            // at all, the set is empty and no error is returned.
            if( serviceInfo is not null
                && serviceInfo.DependOnServiceGroup != M365ServiceGroup.Unknown
                && !hasDependOnService )
            {
                var disabledRequiredServicesArr = disabledRequiredServices.ToArray();
                if( disabledRequiredServicesArr.Length == 1 )
                {
                    return string.Format( CultureInfo.CurrentCulture,
                        Daldalio.Adaxes.Resources.Microsoft365Strings.ErrorAssignLicenseWithoutRequiredServiceTemplate,
                        sku.DisplayName, service.ServiceDisplayName,
                        Adsi.CloudServices.ServiceDisplayNameProvider.GetServiceDisplayName( disabledRequiredServicesArr[0] ) );
                }

                if( disabledRequiredServicesArr.Length > 1 )
                {
                    return string.Format( CultureInfo.CurrentCulture,
                        Daldalio.Adaxes.Resources.Microsoft365Strings.ErrorAssignLicenseWithoutRequiredServicesTemplate,
                        sku.DisplayName, service.ServiceDisplayName,
                        JoinServiceNamesWithOr( disabledRequiredServicesArr ) );
                }
            }
        }

        return null;
    }

    /// <summary>
    /// An error occurs when: revoking one sku to a user disables services enebled in the other being assigned skus (that needs those service):
    /// <para/>
    /// "An error has occurred:
    /// removing Sku1 from the user is not allowed because Service1 from Sku1 is required by Service2 in Sku2.".
    /// </summary>
    private static string? GetRevokeLicenseError( M365Sku sku,
        ICollection<M365LicenseAssignmentModification> licenseModifications )
    {
        foreach( var service in sku.Services )
        {
            var serviceInfo = GetServiceInfo( service.ServiceName );
            if( serviceInfo == null || serviceInfo.ServiceGroup == M365ServiceGroup.Unknown )
            {
                continue;
            }

            var hasDependentService = false;

            M365Sku? dependMsSku = null;
            Daldalio.Adaxes.Adsi.CloudServices.AdmM365Service? dependMsService = null;

            foreach( var licenseModification in licenseModifications )
            {
                if( StringComparer.OrdinalIgnoreCase.Equals( sku.SkuPartNumber,
                        licenseModification.Sku.SkuPartNumber ) )
                {
                    continue;
                }

                if( !licenseModification.WillBeAssigned )
                {
                    continue;
                }

                foreach( var otherService in licenseModification.Sku.Services )
                {
                    if( !otherService.Enabled )
                    {
                        continue;
                    }

                    var otherServiceInfo = GetServiceInfo( otherService.ServiceName );
                    if( otherServiceInfo is null )
                    {
                        continue;
                    }

                    // Only the first dependent service and SKU found are remembered for the
                    // message.
                    if( serviceInfo.ServiceGroup == otherServiceInfo.DependOnServiceGroup )
                    {
                        dependMsService ??= otherService;
                        dependMsSku ??= licenseModification.Sku;
                    }
                    else if( serviceInfo.ServiceGroup == otherServiceInfo.ServiceGroup )
                    {
                        hasDependentService = true;
                        break;
                    }
                }

                if( hasDependentService )
                {
                    break;
                }
            }

            if( !hasDependentService && dependMsService is not null && dependMsSku is not null )
            {
                return string.Format( CultureInfo.CurrentCulture, Daldalio.Adaxes.Resources.Microsoft365Strings.ErrorRevokeLicenseWithRequiredServiceTemplate,
                    sku.DisplayName, service.ServiceDisplayName, dependMsService.ServiceDisplayName, dependMsSku.DisplayName );
            }
        }

        return null;
    }

    private static M365ServiceInfo? GetServiceInfo( string serviceName )
    {
        return !services.TryGetValue( serviceName, out var serviceInfo ) ? null : serviceInfo;
    }

    /// <summary>
    /// The array must hold at least two names. The caller only reaches this with Length &gt; 1.
    /// Every name except the last is joined with ", ", and the last is passed separately to
    /// OrTemplate. For example, [A, B, C] gives "A, B" and "C".
    /// </summary>
    private static string JoinServiceNamesWithOr( string[] disabledRequiredServices )
    {
        var sb = new System.Text.StringBuilder();
        for( var i = 0; i < disabledRequiredServices.Length - 1; i++ )
        {
            if( i > 0 )
            {
                sb.Append( ", " );
            }

            sb.Append( Adsi.CloudServices.ServiceDisplayNameProvider.GetServiceDisplayName(
                disabledRequiredServices[i] ) );
        }

        var lastServiceName = Adsi.CloudServices.ServiceDisplayNameProvider.GetServiceDisplayName(
            disabledRequiredServices[disabledRequiredServices.Length - 1] );
        return string.Format( CultureInfo.CurrentCulture,
            Adaxes.Resources.Strings.OrTemplate, sb, lastServiceName );
    }
}
