/*
 * Configuration queries: top-level directory roots, common browsing criteria applied for the
 * allowed types, container object type names, and whether object paths are displayed.
 */
using System.Collections.Generic;

using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common;

namespace Daldalio.Adaxes.Web.Core.Utils
{
	public interface IConfigurationUtils
	{
		DirectoryRootDto[] GetTopLevelObjects();
		Criteria ApplyCommonBrowsingCriteria(Criteria criteria, string[] allowedTypes);
		HashSet<string> GetContainerObjectTypes();
		bool DisplayObjectPathEnabled();
	}
}
