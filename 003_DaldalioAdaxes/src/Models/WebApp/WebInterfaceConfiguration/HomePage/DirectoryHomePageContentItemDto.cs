/*
 * Home page content item of the DirectoryObjects kind: an array of object references with scopes,
 * and a page size.
 */
namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.HomePage;

public class DirectoryHomePageContentItemDto : HomePageContentItemDtoBase
{
	public override HomePageContentType Type => HomePageContentType.DirectoryObjects;

	public DirectoryObjectItemDto[] Items { get; set; }

	public int PageSize { get; set; }
}
