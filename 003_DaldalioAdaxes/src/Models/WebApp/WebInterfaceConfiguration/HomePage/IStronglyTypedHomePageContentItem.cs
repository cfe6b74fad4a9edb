using System.Text.Json.Serialization;

namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.HomePage;

/// <summary>
/// The polymorphic contract of <see cref="HomePageContentItemDtoBase"/>: each derived type with its <see cref="HomePageContentType"/>
/// value as the type discriminator (read by <see cref="LegacyPolymorphicJsonConverter{T, TInterfaceType}"/>).
/// </summary>
[JsonPolymorphic]
[JsonDerivedType(typeof(BusinessUnitsHomePageContentItemDto), (int)HomePageContentType.BusinessUnits)]
[JsonDerivedType(typeof(DirectoryHomePageContentItemDto), (int)HomePageContentType.DirectoryObjects)]
[JsonDerivedType(typeof(ManagedDomainsHomePageContentItemDto), (int)HomePageContentType.ManagedDomains)]
[JsonDerivedType(typeof(MyDepartmentHomePageContentItemDto), (int)HomePageContentType.MyDepartment)]
[JsonDerivedType(typeof(MyManagedObjectsHomePageContentItemDto), (int)HomePageContentType.MyManagedObjects)]
[JsonDerivedType(typeof(MyTeamHomePageContentItemDto), (int)HomePageContentType.MyTeam)]
[JsonDerivedType(typeof(ReportHomePageContentItemDto), (int)HomePageContentType.Report)]
[JsonDerivedType(typeof(UnknownHomePageContentItemDto), (int)HomePageContentType.Unknown)]
[JsonUnknownDerivedType(typeof(UnknownHomePageContentItemDto))]
public interface IStronglyTypedHomePageContentItem
{
	/// <summary>
	/// Gets the type that tells the derived types apart.
	/// </summary>
	HomePageContentType Type { get; }
}
