/*
 * Resolves a home page content item's "Type" value to its concrete DTO, which the base converter
 * then fills from the loaded JSON object.
 */
using System;
using Newtonsoft.Json;

namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.HomePage;

/// <summary>
/// Converts JSON that represents a content item to the appropriate instances.
/// </summary>
public class HomePageContentItemDtoJsonConverter : AbstractClassConverter<HomePageContentItemDtoBase, HomePageContentType>
{
    /// <inheritdoc />
    protected override string PropertyName => "Type";

    /// <inheritdoc />
    protected override Type TryDetermineType(HomePageContentType typeId)
    {
        // Every branch returns a type, so unknown values fall back to
        // UnknownHomePageContentItemDto rather than raising the invalid-value error in
        // DetermineType.
        switch (typeId)
        {
            case HomePageContentType.Unknown:
                return typeof(UnknownHomePageContentItemDto);
            case HomePageContentType.DirectoryObjects:
                return typeof(DirectoryHomePageContentItemDto);
            case HomePageContentType.BusinessUnits:
                return typeof(BusinessUnitsHomePageContentItemDto);
            case HomePageContentType.Report:
                return typeof(ReportHomePageContentItemDto);
            case HomePageContentType.ManagedDomains:
                return typeof(ManagedDomainsHomePageContentItemDto);
            // MyTeam, MyDepartment and MyManagedObjects each have their own DTO. A new
            // HomePageContentType member without a case is read as unknown.
            case HomePageContentType.MyTeam:
                return typeof(MyTeamHomePageContentItemDto);
            case HomePageContentType.MyDepartment:
                return typeof(MyDepartmentHomePageContentItemDto);
            case HomePageContentType.MyManagedObjects:
                return typeof(MyManagedObjectsHomePageContentItemDto);
            default:
                return typeof(UnknownHomePageContentItemDto);
        }
    }
}
