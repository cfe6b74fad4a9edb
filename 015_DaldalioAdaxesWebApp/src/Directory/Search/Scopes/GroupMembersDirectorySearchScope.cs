/*
 * Search scope that carries one group key and a DirectMembersOnly flag, both fixed at construction
 * and exposed read-only, with TypeName "GroupMembers".
 */
using System;

using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Directory.Search.Scopes;
using Daldalio.Adaxes.Web.Core.Utils.DI;

namespace Daldalio.Adaxes.Web.App.Directory.Search.Scopes
{
    public class GroupMembersDirectorySearchScope : DirectorySearchScope
    {
        public const string TypeName = "GroupMembers";

        private DirectoryObjectKey group;
        private bool directMembersOnly;

        public GroupMembersDirectorySearchScope(DirectoryObjectKey group, bool directMembersOnly)
        {
            // A null group throws ArgumentNullException, so Group is never null once constructed.
            if (group == null)
            {
                throw new ArgumentNullException("group");
            }

            this.group = group;
            this.directMembersOnly = directMembersOnly;
        }

        public DirectoryObjectKey Group
        {
            get { return group; }
        }

        public bool DirectMembersOnly
        {
            get { return directMembersOnly; }
        }
    }
}
