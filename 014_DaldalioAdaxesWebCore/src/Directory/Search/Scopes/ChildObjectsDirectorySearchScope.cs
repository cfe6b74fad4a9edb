/*
 * Describes a search scope limited to the children of one directory object. It carries the base
 * object key and a depth setting, plus the IncludeOnly filter inherited from the filter-aware
 * scope base.
 */
using Newtonsoft.Json;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Models;

namespace Daldalio.Adaxes.Web.Core.Directory.Search.Scopes
{
    public class ChildObjectsDirectorySearchScope : FilterAwareDirectorySearchScope
    {
        public const string TypeName = "ChildObjects";

        private DirectoryObjectKey baseObject;
        private ChildObjectsDirectorySearchScopeDepth depth;

        public DirectoryObjectKey BaseObject
        {
            get { return baseObject; }
            set { baseObject = value; }
        }
        public ChildObjectsDirectorySearchScopeDepth Depth
        {
            get { return depth; }
            set { depth = value; }
        }
    }
}
