/*
 * Display scopes with no explicit values, so Self is 0 and BusinessUnitContainerContents is 8;
 * reordering changes every number.
 */
namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.HomePage
{
	public enum DirectoryObjectsDisplayScope // WI_DIRECTORYOBJECTSDISPLAYSCOPE_ENUM
	{
		Self,
		OneLevel,
		Subtree,
		DirectMembers,
		AllMembers,
		BusinessUnit,
		BusinessUnitMembers,
		BusinessUnitContainer,
		BusinessUnitContainerContents
	}
}
