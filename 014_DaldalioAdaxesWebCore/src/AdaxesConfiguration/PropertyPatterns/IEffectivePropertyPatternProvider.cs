/*
 * Asynchronously resolves effective property pattern items as merge results. It works for one
 * opened directory object, for several objects given only by key, or for a single named property
 * of one object, which yields one result instead of an array.
 */
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Daldalio.Adaxes.Interop.Adsi.PropertyPatterns;
using Daldalio.Adaxes.Web.Core.Common;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.PropertyPatterns
{
	public interface IEffectivePropertyPatternProvider
	{
		Task<PropertyPatternItemMergeResult[]> GetEffectivePropertyPatternItemsAsync(IDirectoryObject directoryObject);
		Task<PropertyPatternItemMergeResult[]> GetEffectivePropertyPatternItemsAsync(Models.DirectoryObjectKey[] objectIds);
		Task<PropertyPatternItemMergeResult> GetEffectivePropertyPatternItemAsync(IDirectoryObject directoryObject, string propertyName);
	}
}
