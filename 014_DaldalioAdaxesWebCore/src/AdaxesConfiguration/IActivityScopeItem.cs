/*
 * Describes a single activity scope entry: a base object referenced by Guid, a scope type, how far
 * the entry reaches below that object, and whether it excludes rather than includes. Both enums
 * use explicit values, so they stay fixed if members are reordered.
 */
using Daldalio.Adaxes.Web.Core.Common;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration
{
	public enum ActivityScopeInheritance
	{
		Base = 0,
		OneLevel = 1,
		All = 2
	}

	public enum ActivityScopeType
	{
		Container = 0,
		Group = 1,
		BusinessUnit = 2,
		All = 3,
		AdaxesConfiguration = 4
	}

	public interface IActivityScopeItem : IAdaxesConfigurationObject, IDirectoryObject
	{
		IDirectoryObject BaseObject { get; }
		System.Guid BaseObjectId { get; set; }
		bool Exclude { get; set; }
		ActivityScopeInheritance Inheritance { get; set; }
		ActivityScopeType Type { get; set; }
	}
}
