/*
 * Contract for getting the top-level directory object, adding common browsing criteria to a
 * Criteria, and listing container object types.
 */
using System.Collections.Generic;

using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Web.Core.Common;

namespace Daldalio.Adaxes.Web.Common.Configuration
{
    public interface IConfigurationUtils
    {
        IDirectoryObject GetTopLevelObject();

        Criteria ApplyCommonBrowsingCriteria(Criteria criteria);

        HashSet<string> GetContainerObjectTypes();
    }
}
